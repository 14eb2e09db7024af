// Replacement for the AppEvents library (event history and rules), written from its callers: the history of
// each event's occurrences is kept in isolated storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;

namespace AppEvents
{
    public class AppEvent
    {
        public AppEvent(string name)
        {
            Name = name;
            Occurrrences = new List<DateTime>();
        }

        public string Name { get; private set; }
        public List<DateTime> Occurrrences { get; private set; }
    }

    public class AppEventData
    {
        public AppEventData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Rule
    {
        private Func<IEnumerable<AppEvent>, bool> _condition;
        private Action<Rule> _action;

        public string Name { get; private set; }

        public static Rule When(string name, Func<IEnumerable<AppEvent>, bool> condition)
        {
            return new Rule { Name = name, _condition = condition };
        }

        public Rule Do(Action<Rule> action)
        {
            _action = action;
            return this;
        }

        internal void Run(IEnumerable<AppEvent> events)
        {
            if (_condition(events) && _action != null)
                _action(this);
        }
    }

    public class AppEventsClient
    {
        private const string StoreFile = "AppEvents.txt";

        private readonly List<AppEvent> _events = new List<AppEvent>();
        private readonly List<Rule> _rules = new List<Rule>();
        private readonly Dictionary<string, List<Action<AppEventData>>> _handlers = new Dictionary<string, List<Action<AppEventData>>>();

        public static AppEventsClient Current { get; private set; }

        /// <summary>
        /// Makes a new client the current one, with the history saved so far.
        /// </summary>
        public static AppEventsClient New()
        {
            var client = new AppEventsClient();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(StoreFile))
                {
                    using (var reader = new StreamReader(store.OpenFile(StoreFile, FileMode.Open, FileAccess.Read)))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            var fields = line.Split('\t');
                            var appEvent = client.Get(fields[0]);
                            appEvent.Occurrrences.AddRange(fields.Skip(1).Select(ticks => new DateTime(long.Parse(ticks))));
                        }
                    }
                }
            }
            Current = client;
            return client;
        }

        public void Add(Rule rule)
        {
            _rules.Add(rule);
        }

        public void On(string name, Action<AppEventData> handler)
        {
            if (!_handlers.ContainsKey(name))
                _handlers[name] = new List<Action<AppEventData>>();
            _handlers[name].Add(handler);
        }

        public void Fire(string name, bool runRules, bool saveStore)
        {
            Get(name).Occurrrences.Add(DateTime.Now);
            List<Action<AppEventData>> handlers;
            if (_handlers.TryGetValue(name, out handlers))
            {
                foreach (var handler in handlers.ToList())
                    handler(new AppEventData(name));
            }
            if (runRules)
                Run();
            if (saveStore)
                Save();
        }

        /// <summary>
        /// Runs the action of every rule whose condition holds on the history.
        /// </summary>
        public void Run()
        {
            foreach (var rule in _rules.ToList())
                rule.Run(_events.ToList());
        }

        private AppEvent Get(string name)
        {
            var appEvent = _events.FirstOrDefault(e => e.Name == name);
            if (appEvent == null)
            {
                appEvent = new AppEvent(name);
                _events.Add(appEvent);
            }
            return appEvent;
        }

        private void Save()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.CreateFile(StoreFile)))
            {
                foreach (var appEvent in _events)
                    writer.WriteLine(appEvent.Name + "\t" + string.Join("\t", appEvent.Occurrrences.Select(o => o.Ticks)));
            }
        }
    }
}
