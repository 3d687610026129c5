/*
 * Collects callbacks from any thread and runs them later, in one batch, on whichever thread calls
 * Flush. One lock object guards the shared list.
 */
using System;
using System.Collections.Generic;

	public class ActionQueue
        {
            private List<Action> mActionQueue = new List<Action>();
            private object actionQueueLock = new object();

            public void QueueAction(Action action)
            {
                lock(actionQueueLock)
                {
                    mActionQueue.Add(action);
                }
            }

            public void Flush()
            {
                if (mActionQueue.Count > 0)
                {
                    Action[] actions = null;

                    // Copying and clearing under the lock lets the actions run outside it. An
                    // action can then queue more work, which runs on the next Flush rather than
                    // this one.
                    lock(actionQueueLock)
                    {
                        actions = mActionQueue.ToArray();
                        mActionQueue.Clear();
                    }

                    if (actions != null)
                    {
                        foreach (Action action in actions)
                        {
                            action();
                        }
                    }
                }
            }
        }
