/*
 * Runs queued functions on background worker threads and hands their results back on the game
 * thread. AddTask puts a task on the pending queue and wakes one worker. A worker runs the task,
 * catches any exception into Error, and moves the task to the finished queue if it has a
 * completion. Update drains that queue each frame and calls each completion with the task and its
 * error. Disabling or disposing the component stops the workers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;

namespace KiloWatt.Runtime.Support
{
    /// <summary>
    /// Handle of a queued piece of work, given to its completion.
    /// </summary>
    public class Task
    {
        internal TaskFunction Function;
        internal TaskComplete Completion;
        internal Exception Error;
    }

    /// <summary>
    /// Runs tasks on worker threads; completions are called on the main thread in Update.
    /// </summary>
    public class ThreadPoolComponent : GameComponent
    {
        Queue<Task> pending = new Queue<Task>();
        Queue<Task> finished = new Queue<Task>();
        bool running = true;

        public ThreadPoolComponent(Game game)
            : base(game)
        {
            // Starts one less worker than there are processors, clamped to 1..3. For example, 8
            // processors give 3 workers, while 2 processors or 1 give 1.
            for (int i = 0; i < Math.Clamp(Environment.ProcessorCount - 1, 1, 3); i++)
            {
                Thread worker = new Thread(Work);
                // Background threads do not keep the process alive at exit.
                worker.IsBackground = true;
                worker.Name = "ThreadPoolComponent";
                worker.Start();
            }
        }

        public Task AddTask(TaskFunction function, TaskComplete completion, object context)
        {
            Task task = new Task();
            task.Function = function;
            task.Completion = completion;
            lock (pending)
            {
                pending.Enqueue(task);
                Monitor.Pulse(pending);
            }
            return task;
        }

        void Work()
        {
            while (true)
            {
                Task task;
                lock (pending)
                {
                    // The loop rechecks after every wake, so a pulse with nothing queued, or the
                    // PulseAll from Stop, is handled.
                    while (running && pending.Count == 0)
                        Monitor.Wait(pending);
                    // After Stop a worker returns even with tasks still pending, so those tasks
                    // never run and their completions are never called.
                    if (!running)
                        return;
                    task = pending.Dequeue();
                }
                try
                {
                    // The function runs outside the lock, so other workers can take tasks
                    // meanwhile.
                    task.Function();
                }
                catch (Exception e)
                {
                    // The error is not rethrown; the completion receives it as its second
                    // argument.
                    task.Error = e;
                }
                // A task without a completion is not queued here, so nothing reports when it ends.
                if (task.Completion != null)
                    lock (finished)
                        finished.Enqueue(task);
            }
        }

        public override void Update(GameTime gameTime)
        {
            while (true)
            {
                Task task;
                lock (finished)
                {
                    if (finished.Count == 0)
                        break;
                    task = finished.Dequeue();
                }
                // The completion is called after the lock is released, so workers can keep
                // finishing tasks while it runs. Tasks that finish during this drain are handled
                // in the same Update.
                task.Completion(task, task.Error);
            }
        }

        void Stop()
        {
            lock (pending)
            {
                running = false;
                Monitor.PulseAll(pending);
            }
        }

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            // Only disabling stops the workers. Enabling again does not restart them, because
            // threads are started only in the constructor.
            if (!Enabled)
                Stop();
            base.OnEnabledChanged(sender, args);
        }

        protected override void Dispose(bool disposing)
        {
            Stop();
            base.Dispose(disposing);
        }
    }
}
