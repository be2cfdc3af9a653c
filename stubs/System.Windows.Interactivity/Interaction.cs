// Stand-in for System.Windows.Interactivity: behaviors and triggers that attach to an element.
// The collections are Freezables set on the element, so bindings inside them see its DataContext.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    public abstract class AttachedObject : Animatable, IAttachedObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// A second attach to a different object just replaces the first one here. The library's
        /// behaviors and actions throw InvalidOperationException in that case, and also when the
        /// object is not of type T.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior : AttachedObject
    {
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// A wrong element type only shows up here, as an InvalidCastException on the first read.
        /// The library rejects it when attaching.
        /// </summary>
        public new T AssociatedObject => (T)base.AssociatedObject;
    }

    public abstract class TriggerAction : AttachedObject
    {
        /// <summary>
        /// Actions always run here, since this stub has no IsEnabled. The library's TriggerAction
        /// skips invoking while IsEnabled is false.
        /// </summary>
        internal void CallInvoke(object parameter) => Invoke(parameter);

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        public new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>A collection whose items follow its owner: attached when added, detached when removed.</summary>
    public class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject, IAttachedObject
    {
        private DependencyObject owner;

        public AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += ItemsChanged;
        }

        internal void Attach(DependencyObject associatedObject)
        {
            owner = associatedObject;
            foreach (var item in this)
            {
                item.Attach(owner);
            }
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (owner == null)
            {
                return;
            }
            if (e.OldItems != null)
            {
                foreach (T item in e.OldItems)
                {
                    item.Detach();
                }
            }
            if (e.NewItems != null)
            {
                foreach (T item in e.NewItems)
                {
                    item.Attach(owner);
                }
            }
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
    }

    public class TriggerCollection : AttachableCollection<TriggerBase>
    {
    }

    public class BehaviorCollection : AttachableCollection<Behavior>
    {
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObject
    {
        private static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("ActionsInternal", typeof(TriggerActionCollection), typeof(TriggerBase));

        public TriggerActionCollection Actions
        {
            get
            {
                var actions = (TriggerActionCollection)GetValue(ActionsProperty);
                if (actions == null)
                {
                    actions = new TriggerActionCollection();
                    SetValue(ActionsProperty, actions);
                }
                return actions;
            }
        }

        protected override void OnAttached()
        {
            Actions.Attach(AssociatedObject);
        }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }
    }

    /// <summary>
    /// Listens to the event named EventName on SourceObject (or, without one, on the element it is
    /// attached to) and runs its actions with the event's arguments.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty SourceObjectProperty =
            DependencyProperty.Register(nameof(SourceObject), typeof(object), typeof(EventTrigger),
                new PropertyMetadata(null, (d, e) => ((EventTrigger)d).Listen(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register(nameof(EventName), typeof(string), typeof(EventTrigger), new PropertyMetadata("Loaded"));

        public object SourceObject
        {
            get => GetValue(SourceObjectProperty);
            set => SetValue(SourceObjectProperty, value);
        }

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        private Delegate handler;

        protected virtual string GetEventName() => EventName;

        protected override void OnAttached()
        {
            base.OnAttached();
            if (SourceObject == null)
            {
                Listen(null, AssociatedObject);
            }
        }

        private void Listen(object oldSource, object newSource)
        {
            var name = GetEventName();
            if (oldSource != null && handler != null)
            {
                oldSource.GetType().GetEvent(name)?.RemoveEventHandler(oldSource, handler);
                handler = null;
            }
            var info = newSource?.GetType().GetEvent(name);
            if (info != null)
            {
                var method = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
                handler = Delegate.CreateDelegate(info.EventHandlerType, this, method);
                info.AddEventHandler(newSource, handler);
            }
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }
    }
}
