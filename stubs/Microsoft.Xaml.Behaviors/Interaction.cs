// Stands in for the XAML behaviors library (Microsoft.Xaml.Behaviors.Wpf), which 005 ships beside
// its program but which no package registry reachable here serves. It holds only what 005's XAML
// uses: Interaction.Triggers with an EventTrigger that runs InvokeCommandAction, so a window or
// control event reaches a view model command (ContentRendered, Closing, PasswordChanged, ...).
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Holds the triggers attached to an element.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(null, OnTriggersChanged));

        /// <summary>
        /// The element's triggers; XAML adds to the collection this returns.
        /// </summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }

        private static void OnTriggersChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((TriggerCollection)e.NewValue)?.Attach(obj);
        }
    }

    /// <summary>
    /// The triggers of one element; each trigger added is attached to that element.
    /// </summary>
    public sealed class TriggerCollection : FreezableCollection<EventTrigger>
    {
        private DependencyObject _associatedObject;

        public TriggerCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject obj)
        {
            _associatedObject = obj;
            foreach (var trigger in this)
            {
                trigger.Attach(obj);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_associatedObject == null || e.NewItems == null) return;
            foreach (EventTrigger trigger in e.NewItems)
            {
                trigger.Attach(_associatedObject);
            }
        }

        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    /// <summary>
    /// Runs its actions when the element raises the event named by EventName.
    /// </summary>
    [ContentProperty("Actions")]
    public sealed class EventTrigger : Freezable
    {
        private static readonly DependencyProperty ActionsProperty = DependencyProperty.Register(
            "ShadowActions", typeof(FreezableCollection<InvokeCommandAction>), typeof(EventTrigger));

        private DependencyObject _associatedObject;
        private EventInfo _event;
        private Delegate _handler;
        private string _eventName;

        public EventTrigger()
        {
            SetValue(ActionsProperty, new FreezableCollection<InvokeCommandAction>());
        }

        public FreezableCollection<InvokeCommandAction> Actions => (FreezableCollection<InvokeCommandAction>)GetValue(ActionsProperty);

        public string EventName
        {
            get => _eventName;
            set
            {
                Detach();
                _eventName = value;
                if (_associatedObject != null) Attach(_associatedObject);
            }
        }

        internal void Attach(DependencyObject obj)
        {
            Detach();
            _associatedObject = obj;
            if (string.IsNullOrEmpty(_eventName)) return;

            _event = obj.GetType().GetEvent(_eventName)
                ?? throw new ArgumentException($"{obj.GetType().Name} has no event named {_eventName}.");
            // Every event handler type of WPF takes (object, EventArgs-derived), so one method serves all.
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this,
                typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(obj, _handler);
        }

        private void Detach()
        {
            if (_event != null && _associatedObject != null)
            {
                _event.RemoveEventHandler(_associatedObject, _handler);
            }
            _event = null;
            _handler = null;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in Actions)
            {
                action.Invoke(e);
            }
        }

        protected override Freezable CreateInstanceCore() => new EventTrigger();
    }

    /// <summary>
    /// Executes Command with CommandParameter, or with the event's arguments when
    /// PassEventArgsToCommand is set and no parameter is given.
    /// </summary>
    public sealed class InvokeCommandAction : Freezable
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool PassEventArgsToCommand { get; set; }

        internal void Invoke(EventArgs e)
        {
            var command = Command;
            if (command == null) return;

            var parameter = CommandParameter ?? (PassEventArgsToCommand ? e : null);
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        protected override Freezable CreateInstanceCore() => new InvokeCommandAction();
    }
}
