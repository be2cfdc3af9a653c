// Stand-in for the mshtml interop assembly. These are plain interfaces, not COM imports: a real
// browser document does not cast to them, so code that tests for them skips its hooks.
namespace mshtml
{
    public interface HTMLDocument
    {
    }

    public interface IHTMLEventObj
    {
        bool ctrlKey { get; }

        bool cancelBubble { get; set; }

        object returnValue { get; set; }
    }

    /// <summary>Returns whether the event goes on to the page.</summary>
    public delegate bool HTMLDocumentEvents2_onmousewheelEventHandler(IHTMLEventObj pEvtObj);

    public interface HTMLDocumentEvents2_Event
    {
        event HTMLDocumentEvents2_onmousewheelEventHandler onmousewheel;
    }
}
