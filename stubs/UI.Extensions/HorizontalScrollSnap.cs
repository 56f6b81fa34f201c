// Stand-in for Unity UI Extensions: HorizontalScrollSnap, a paged scroll view; paging is instant and raises its events.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable] public class SelectionChangeStartEvent : UnityEvent { }
        [Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }
        [Serializable] public class SelectionChangeEndEvent : UnityEvent<int> { }

        public int StartingScreen;
        // The pages; when none are given the page index is only bounded below.
        public GameObject[] ChildObjects;
        public SelectionChangeStartEvent OnSelectionChangeStartEvent = new SelectionChangeStartEvent();
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
        public SelectionChangeEndEvent OnSelectionChangeEndEvent = new SelectionChangeEndEvent();

        [NonSerialized] private int _currentPage;
        [NonSerialized] private bool _started;

        private void Start()
        {
            if (!_started) { _currentPage = StartingScreen; _started = true; }
        }

        // Moves to the page and raises start, page-changed and end events (in that order) when the index is valid.
        public void GoToScreen(int screenIndex)
        {
            int count = ChildObjects == null ? 0 : ChildObjects.Length;
            if (screenIndex < 0 || (count > 0 && screenIndex >= count)) return;
            _started = true;
            _currentPage = screenIndex;
            OnSelectionChangeStartEvent.Invoke();
            OnSelectionPageChangedEvent.Invoke(_currentPage);
            OnSelectionChangeEndEvent.Invoke(_currentPage);
        }
    }
}
