// Stand-in for the SimpleFileBrowser plug-in's load dialog: it stays open until the player's command chooses a path or cancels.
using System;
using System.IO;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode { Files }

        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();

        public class Filter
        {
            public string[] extensions;

            public Filter(string name, params string[] extensions)
            {
                this.extensions = extensions;
            }
        }

        public static bool IsOpen;

        static bool showAllFiles = true;
        static Filter[] filters = new Filter[0];
        static OnSuccess onSuccess;
        static OnCancel onCancel;

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            showAllFiles = showAllFilesFilter;
            FileBrowser.filters = filters;
        }

        /// <summary>
        /// Unlike the plug-in's dialog, nothing is shown here. The pick mode, multi-selection flag,
        /// initial path and file name, title and button text are all ignored. Only the two
        /// callbacks are kept, and the dialog is marked open.
        /// </summary>
        public static void ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool allowMultiSelection, string initialPath, string initialFilename, string title, string loadButtonText)
        {
            FileBrowser.onSuccess = onSuccess;
            FileBrowser.onCancel = onCancel;
            IsOpen = true;
        }

        // The player's pick: false (dialog stays open) when the path is not something the dialog offers.
        public static bool Choose(string path)
        {
            if (!IsOpen || !File.Exists(path))
                return false;
            if (!showAllFiles && !Array.Exists(filters, filter => Array.Exists(filter.extensions,
                    extension => path.EndsWith(extension, StringComparison.OrdinalIgnoreCase))))
                return false;
            IsOpen = false;
            onSuccess?.Invoke(new[] { path });
            return true;
        }

        public static void Cancel()
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            onCancel?.Invoke();
        }
    }
}
