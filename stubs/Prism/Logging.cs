// Stand-in for Prism 6 (Prism.Logging). The program only imports this namespace; nothing in it is
// called.
namespace Prism.Logging
{
    public interface ILoggerFacade
    {
    }
}
