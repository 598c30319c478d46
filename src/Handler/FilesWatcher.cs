/*
 * Turns raw folder events into one ready signal per arrived file. Watch attaches a
 * FileSystemWatcher to a folder, and its handler forwards every event and queues the path of each
 * created or renamed file. A single background thread starts when the one instance is built. It
 * takes the paths in order and waits until each file can be opened exclusively before raising
 * OnFileReady. Handlers therefore run one after another on that thread, so a slow handler delays
 * every later file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace JALVALIN.Handler
{
    public class FileChangeEventArgs : EventArgs
    {
        public FileChangeEventArgs(string fullPath)
        {
            this.FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    /// <summary>
    /// Watches a folder for the given patterns. Every raw event goes to OnFileChangedEvents; each
    /// new file, once it can be opened alone (fully written), goes to OnFileReady, one at a time in
    /// the order the files arrived.
    /// </summary>
    public class FilesWatcher
    {
        public static event EventHandler<FileChangeEventArgs> OnFileReady;
        public static event EventHandler<string> OnNewMessage;
        public static event FileSystemEventHandler OnFileChangedEvents;

        private readonly BlockingCollection<string> arrived = new BlockingCollection<string>();
        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();

        public static FilesWatcher Instance { get; } = new FilesWatcher();

        private FilesWatcher()
        {
            // IsBackground lets the process exit without stopping this thread, which blocks on the
            // queue for as long as the process lives.
            new Thread(this.RaiseReady) { IsBackground = true, Name = "FilesWatcher" }.Start();
        }

        public void Watch(string path, IEnumerable<string> filters)
        {
            var watcher = new FileSystemWatcher(path);
            foreach (var filter in filters)
            {
                watcher.Filters.Add(filter);
            }

            watcher.Created += this.OnChanged;
            watcher.Changed += this.OnChanged;
            watcher.Deleted += this.OnChanged;
            watcher.Renamed += this.OnChanged;
            watcher.EnableRaisingEvents = true;
            this.watchers.Add(watcher);
            OnNewMessage?.Invoke(this, "Watching " + path + " for " + string.Join(",", filters));
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            OnFileChangedEvents?.Invoke(sender, e);
            if (e.ChangeType == WatcherChangeTypes.Created || e.ChangeType == WatcherChangeTypes.Renamed)
            {
                // A rename counts as an arrival, so a file written under another name and then
                // renamed into the folder is picked up; Changed and Deleted events reach only
                // OnFileChangedEvents.
                this.arrived.Add(e.FullPath);
            }
        }

        private void RaiseReady()
        {
            foreach (var path in this.arrived.GetConsumingEnumerable())
            {
                // If the file is deleted or moved away while waiting, the loop ends and no
                // OnFileReady is raised for that path.
                while (File.Exists(path))
                {
                    try
                    {
                        // FileShare.None fails with IOException while another handle is open; the
                        // empty block only tests that the open succeeds and closes the file at
                        // once.
                        using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                        {
                        }
                        OnNewMessage?.Invoke(this, "File ready: " + path);
                        OnFileReady?.Invoke(this, new FileChangeEventArgs(path));
                        break;
                    }
                    catch (IOException)
                    {
                        // Still being written.
                        Thread.Sleep(200);
                    }
                }
            }
        }
    }
}
