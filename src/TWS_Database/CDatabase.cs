using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using TWS_Interfaces;

namespace TWS_Database
{
    /// <summary>
    /// A file-backed object store: one XML file per stored type in its folder, all under one lock.
    /// Every read loads fresh copies, so a change to a loaded object is stored only by Save.
    /// </summary>
    public class CDatabase
    {
        private readonly string m_folder;
        private readonly object m_lock = new object();

        public CDatabase(string folder)
        {
            m_folder = folder;
            Directory.CreateDirectory(folder);
        }

        #region Private Methods

        private string FileOf<T>()
        {
            return Path.Combine(m_folder, typeof(T).Name + ".xml");
        }

        private List<T> Load<T>()
        {
            if (!File.Exists(FileOf<T>()))
                return new List<T>();
            using (FileStream stream = File.OpenRead(FileOf<T>()))
                return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream);
        }

        private void Store<T>(List<T> items)
        {
            using (FileStream stream = File.Create(FileOf<T>()))
                new XmlSerializer(typeof(List<T>)).Serialize(stream, items);
        }

        #endregion

        #region Public Methods

        public IQueryable<T> Queryable<T>() where T : CStoredObject
        {
            lock (m_lock)
                return Load<T>().AsQueryable();
        }

        /// <summary>
        /// Replaces the stored item with the same Guid, else adds it; an empty Guid gets a new one.
        /// </summary>
        public CResult<T> Save<T>(T item) where T : CStoredObject
        {
            lock (m_lock)
            {
                if (string.IsNullOrEmpty(item.Guid))
                    item.Guid = Guid.NewGuid().ToString().ToLower();
                List<T> items = Load<T>();
                int index = items.FindIndex(i => i.Guid == item.Guid);
                if (index >= 0)
                    items[index] = item;
                else
                    items.Add(item);
                Store(items);
            }
            return new CResult<T>() { Result = item };
        }

        /// <summary>
        /// Waits at most timeout milliseconds for the store's lock; the result says when it ran out.
        /// </summary>
        public CResult Delete<T>(string[] guids, int timeout = Timeout.Infinite) where T : CStoredObject
        {
            CResult result = new CResult();
            if (!Monitor.TryEnter(m_lock, timeout))
            {
                result.ErrorMessage = "Delete " + typeof(T).Name + ": the database stayed locked for " + timeout + " ms";
                return result;
            }
            try
            {
                List<T> items = Load<T>();
                items.RemoveAll(i => guids.Contains(i.Guid));
                Store(items);
            }
            finally
            {
                Monitor.Exit(m_lock);
            }
            return result;
        }

        /// <summary>
        /// The Guid of the newest conversation that holds every given person; null when there is none.
        /// </summary>
        public string GetCurrentConversationIdByPersonGuids(string[] personGuids)
        {
            return Queryable<CConversation>().Where(c => personGuids.All(c.PersonGuids.Contains))
                .OrderByDescending(c => c.StartDate).Select(c => c.Guid).FirstOrDefault();
        }

        #endregion
    }
}
