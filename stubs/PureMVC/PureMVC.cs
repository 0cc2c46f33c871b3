// Stand-in for PureMVC (single core, standard C# flavour): Facade, SimpleCommand, MacroCommand, Notifier,
// Notification, Mediator, Proxy and their interfaces. Commands registered by name run on SendNotification.
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;
using UnityEngine;

namespace PureMVC.Interfaces
{
    public interface INotification
    {
        string Name { get; }
        object Body { get; set; }
        string Type { get; set; }
    }
    public interface INotifier
    {
        void SendNotification(string notificationName);
        void SendNotification(string notificationName, object body);
        void SendNotification(string notificationName, object body, string type);
    }
    public interface ICommand : INotifier
    {
        void Execute(INotification notification);
    }
    public interface IProxy : INotifier
    {
        string ProxyName { get; }
        object Data { get; set; }
        void OnRegister();
        void OnRemove();
    }
    public interface IMediator : INotifier
    {
        string MediatorName { get; }
        object ViewComponent { get; set; }
        IList<string> ListNotificationInterests();
        void HandleNotification(INotification notification);
        void OnRegister();
        void OnRemove();
    }
    public interface IFacade : INotifier
    {
        void RegisterCommand(string notificationName, Type commandType);
        void RemoveCommand(string notificationName);
        bool HasCommand(string notificationName);
        void RegisterProxy(IProxy proxy);
        IProxy RetrieveProxy(string proxyName);
        IProxy RemoveProxy(string proxyName);
        bool HasProxy(string proxyName);
        void RegisterMediator(IMediator mediator);
        IMediator RetrieveMediator(string mediatorName);
        IMediator RemoveMediator(string mediatorName);
        bool HasMediator(string mediatorName);
        void NotifyObservers(INotification notification);
    }
}

namespace PureMVC.Patterns
{
    public class Notification : INotification
    {
        public Notification(string name, object body = null, string type = null) { Name = name; Body = body; Type = type; }
        public string Name { get; private set; }
        public object Body { get; set; }
        public string Type { get; set; }
        public override string ToString() { return "Notification Name: " + Name; }
    }

    public class Notifier : INotifier
    {
        /// <summary>The one facade (the subclass's instance, made before anyone asks here).</summary>
        protected IFacade Facade { get { return PureMVC.Patterns.Facade.Instance; } }
        public virtual void SendNotification(string notificationName) { Facade.SendNotification(notificationName); }
        public virtual void SendNotification(string notificationName, object body) { Facade.SendNotification(notificationName, body); }
        public virtual void SendNotification(string notificationName, object body, string type) { Facade.SendNotification(notificationName, body, type); }
    }

    public class Facade : IFacade
    {
        protected static volatile IFacade m_instance;
        readonly Dictionary<string, Type> m_commands = new Dictionary<string, Type>();
        readonly Dictionary<string, IProxy> m_proxies = new Dictionary<string, IProxy>();
        readonly Dictionary<string, IMediator> m_mediators = new Dictionary<string, IMediator>();
        readonly Dictionary<string, List<IMediator>> m_interests = new Dictionary<string, List<IMediator>>();

        protected Facade()
        {
            m_instance = this;
            InitializeFacade();
        }
        public static IFacade Instance { get { if (m_instance == null) m_instance = new Facade(); return m_instance; } }
        /// <summary>Forgets the singleton, as a new process would (used between runs in one process).</summary>
        public static void ResetInstance() { m_instance = null; }

        protected virtual void InitializeFacade() { InitializeModel(); InitializeController(); InitializeView(); }
        protected virtual void InitializeController() { }
        protected virtual void InitializeModel() { }
        protected virtual void InitializeView() { }

        /// <summary>
        /// The Debug.Log calls on registering and removing are extra to this stub; PureMVC itself
        /// logs nothing.
        /// </summary>
        public virtual void RegisterCommand(string notificationName, Type commandType) { m_commands[notificationName] = commandType; Debug.Log("PureMVC: command " + notificationName + " -> " + commandType.Name); }
        public virtual void RemoveCommand(string notificationName) { if (m_commands.Remove(notificationName)) Debug.Log("PureMVC: command " + notificationName + " removed"); }
        public virtual bool HasCommand(string notificationName) { return m_commands.ContainsKey(notificationName); }

        public virtual void RegisterProxy(IProxy proxy) { m_proxies[proxy.ProxyName] = proxy; Debug.Log("PureMVC: proxy " + proxy.ProxyName); proxy.OnRegister(); }
        public virtual IProxy RetrieveProxy(string proxyName) { IProxy p; return m_proxies.TryGetValue(proxyName, out p) ? p : null; }
        public virtual IProxy RemoveProxy(string proxyName) { IProxy p = RetrieveProxy(proxyName); if (p != null) { m_proxies.Remove(proxyName); p.OnRemove(); } return p; }
        public virtual bool HasProxy(string proxyName) { return m_proxies.ContainsKey(proxyName); }

        public virtual void RegisterMediator(IMediator mediator)
        {
            if (m_mediators.ContainsKey(mediator.MediatorName)) return;
            m_mediators[mediator.MediatorName] = mediator;
            Debug.Log("PureMVC: mediator " + mediator.MediatorName);
            foreach (string n in mediator.ListNotificationInterests())
            {
                if (!m_interests.ContainsKey(n)) m_interests[n] = new List<IMediator>();
                m_interests[n].Add(mediator);
            }
            mediator.OnRegister();
        }
        public virtual IMediator RetrieveMediator(string mediatorName) { IMediator m; return m_mediators.TryGetValue(mediatorName, out m) ? m : null; }
        public virtual IMediator RemoveMediator(string mediatorName)
        {
            IMediator m = RetrieveMediator(mediatorName);
            if (m == null) return null;
            m_mediators.Remove(mediatorName);
            foreach (List<IMediator> l in m_interests.Values) l.Remove(m);
            m.OnRemove();
            return m;
        }
        public virtual bool HasMediator(string mediatorName) { return m_mediators.ContainsKey(mediatorName); }

        public virtual void NotifyObservers(INotification notification)
        {
            Type t;
            // A matching command always runs before the interested mediators, whatever order they
            // registered in; PureMVC calls observers in registration order.
            if (m_commands.TryGetValue(notification.Name, out t))
                ((ICommand)Activator.CreateInstance(t)).Execute(notification);
            List<IMediator> l;
            if (m_interests.TryGetValue(notification.Name, out l))
                foreach (IMediator m in l.ToArray()) m.HandleNotification(notification);
        }
        public virtual void SendNotification(string notificationName) { NotifyObservers(new Notification(notificationName)); }
        public virtual void SendNotification(string notificationName, object body) { NotifyObservers(new Notification(notificationName, body)); }
        public virtual void SendNotification(string notificationName, object body, string type) { NotifyObservers(new Notification(notificationName, body, type)); }
    }

    public class SimpleCommand : Notifier, ICommand
    {
        public virtual void Execute(INotification notification) { }
    }

    public class MacroCommand : Notifier, ICommand
    {
        readonly List<Type> m_subCommands = new List<Type>();
        public MacroCommand() { InitializeMacroCommand(); }
        protected virtual void InitializeMacroCommand() { }
        protected void AddSubCommand(Type commandType) { m_subCommands.Add(commandType); }
        public void Execute(INotification notification)
        {
            // Sub-commands stay listed after running, where PureMVC removes each as it runs, so a
            // second Execute on the same instance repeats them here.
            foreach (Type t in m_subCommands) ((ICommand)Activator.CreateInstance(t)).Execute(notification);
        }
    }

    public class Proxy : Notifier, IProxy
    {
        public const string NAME = "Proxy";
        public Proxy() : this(NAME, null) { }
        public Proxy(string proxyName) : this(proxyName, null) { }
        public Proxy(string proxyName, object data) { ProxyName = proxyName ?? NAME; Data = data; }
        public string ProxyName { get; protected set; }
        public object Data { get; set; }
        public virtual void OnRegister() { }
        public virtual void OnRemove() { }
    }

    public class Mediator : Notifier, IMediator
    {
        public const string NAME = "Mediator";
        public Mediator() : this(NAME, null) { }
        public Mediator(string mediatorName) : this(mediatorName, null) { }
        public Mediator(string mediatorName, object viewComponent) { MediatorName = mediatorName ?? NAME; ViewComponent = viewComponent; }
        public string MediatorName { get; protected set; }
        public object ViewComponent { get; set; }
        public virtual IList<string> ListNotificationInterests() { return new List<string>(); }
        public virtual void HandleNotification(INotification notification) { }
        public virtual void OnRegister() { }
        public virtual void OnRemove() { }
    }
}
