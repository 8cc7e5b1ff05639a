using UnityEngine.Events;

/// <summary>
/// One step of a behaviour list. Process runs start_func the first time after creation or Reset,
/// then process_func, then end_func once when process_func has made the step complete.
/// </summary>
public class TaskStep
{
    public bool complete;

    public UnityAction start_func;
    public UnityAction process_func;
    public UnityAction end_func;

    private bool started;

    public void Process()
    {
        if (!started)
        {
            started = true;
            if (start_func != null)
            {
                start_func();
            }
        }

        bool wasComplete = complete;
        if (process_func != null)
        {
            process_func();
        }

        if (!wasComplete && complete && end_func != null)
        {
            end_func();
        }
    }

    public void Reset()
    {
        complete = false;
        started = false;
    }

    public void Skip()
    {
        complete = true;
    }
}
