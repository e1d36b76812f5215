/*
 * Declares delegates for parameterless work and for task completion, which receives the task and
 * an exception.
 */
namespace KiloWatt.Runtime.Support
{
    public delegate void TaskFunction();
    public delegate void TaskComplete(Task task, System.Exception error);
}
