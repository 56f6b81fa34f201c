// Stand-in for SimpleFileBrowser.FileBrowser: a dialog stays open until the host answers it (Answer(path) or Cancel()).
namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public delegate void OnSuccess(string path);
        public delegate void OnCancel();

        static OnSuccess pendingSuccess;
        static OnCancel pendingCancel;

        public static bool IsOpen { get; private set; }
        public static bool IsSaveDialog { get; private set; }
        public static string InitialPath { get; private set; }
        public static string Title { get; private set; }

        /// <summary>
        /// folderMode and the button text are ignored, so a dialog here cannot be set to pick a
        /// folder.
        /// </summary>
        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false, string initialPath = null, string title = "Save", string saveButtonText = "Save")
            => Open(true, onSuccess, onCancel, initialPath, title);

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false, string initialPath = null, string title = "Load", string loadButtonText = "Select")
            => Open(false, onSuccess, onCancel, initialPath, title);

        static bool Open(bool save, OnSuccess onSuccess, OnCancel onCancel, string initialPath, string title)
        {
            if (IsOpen) return false;
            IsOpen = true; IsSaveDialog = save; InitialPath = initialPath; Title = title;
            pendingSuccess = onSuccess; pendingCancel = onCancel;
            UnityEngine.Debug.Log("[FileBrowser] " + (save ? "save" : "load") + " dialog \"" + title + "\" open at " + initialPath);
            return true;
        }

        // Host side: choose a path (a file name without folder is taken inside the initial folder).
        public static void Answer(string path)
        {
            if (!IsOpen) return;
            // Any path is accepted, even one that does not exist, whereas the real load dialog
            // only picks existing entries.
            if (!System.IO.Path.IsPathRooted(path) && !string.IsNullOrEmpty(InitialPath)) path = System.IO.Path.Combine(InitialPath, path);
            OnSuccess callback = Close();
            UnityEngine.Debug.Log("[FileBrowser] chosen " + path);
            callback?.Invoke(path);
        }

        public static void Cancel()
        {
            if (!IsOpen) return;
            OnCancel callback = pendingCancel;
            Close();
            UnityEngine.Debug.Log("[FileBrowser] cancelled");
            callback?.Invoke();
        }

        static OnSuccess Close()
        {
            OnSuccess callback = pendingSuccess;
            IsOpen = false; pendingSuccess = null; pendingCancel = null;
            return callback;
        }
    }
}
