using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Cocos2d
{
    enum EventHandleValue { EventIgnore, EventHandled }

    interface InputHandler
    {
        EventHandleValue OnMouseDown(MouseEventArgs args);
        EventHandleValue OnMouseMove(MouseEventArgs args);
        EventHandleValue OnMouseUp(MouseEventArgs args);
        EventHandleValue OnKeyDown(KeyEventArgs args);
        bool IsInputEnabled { get; set; }
        int Priority { get; }
    }

    /// <summary>
    /// Passes each window event to the registered handlers in ascending Priority, in the order
    /// they were added within a priority, until one of them handles it.
    /// </summary>
    class InputDispatcher
    {
        static InputDispatcher instance = new InputDispatcher();

        List<InputHandler> handlers = new List<InputHandler>();

        private InputDispatcher()
        {
        }

        public static InputDispatcher Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// A handler that is already registered is not added again.
        /// </summary>
        public void AddHandler(InputHandler handler)
        {
            if (!handlers.Contains(handler))
            {
                handlers.Add(handler);
            }
        }

        public void RemoveHandler(InputHandler handler)
        {
            handlers.Remove(handler);
        }

        public void OnMouseDown(MouseEventArgs args)
        {
            Dispatch(handler => handler.OnMouseDown(args));
        }

        public void OnMouseMove(MouseEventArgs args)
        {
            Dispatch(handler => handler.OnMouseMove(args));
        }

        public void OnMouseUp(MouseEventArgs args)
        {
            Dispatch(handler => handler.OnMouseUp(args));
        }

        public void OnKeyDown(KeyEventArgs args)
        {
            Dispatch(handler => handler.OnKeyDown(args));
        }

        /// <summary>
        /// Walks a copy, since handlers may add or remove handlers while they run; one removed on
        /// the way is skipped.
        /// </summary>
        void Dispatch(Func<InputHandler, EventHandleValue> handle)
        {
            List<InputHandler> ordered = handlers.OrderBy(handler => handler.Priority).ToList();
            foreach (InputHandler handler in ordered)
            {
                if (!handlers.Contains(handler) || !handler.IsInputEnabled)
                {
                    continue;
                }
                if (handle(handler) == EventHandleValue.EventHandled)
                {
                    return;
                }
            }
        }
    }
}
