/*
 * Runs a TaskStep list as an ordered sequence of steps.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public static class TaskStep_Extension
{
    /// <summary>
    /// Processes only the first incomplete step and returns its index. Once all steps are complete,
    /// it calls finish_action and returns Count. With 3 steps where the first two are complete, it
    /// processes index 2 and returns 2. An empty list calls finish_action and returns 0.
    /// </summary>
    public static int Process(this List<TaskStep> list, UnityAction finish_action = null)
    {
        int index = 0;
        foreach (TaskStep taskStep in list)
        {
            if (!taskStep.complete)
            {
                taskStep.Process();
                return index;
            }
            index++;
        }
        if (finish_action != null)
        {
            finish_action();
        }
        return index;
    }

    public static void ResetAll(this List<TaskStep> list)
    {
        foreach (TaskStep taskStep in list)
        {
            taskStep.Reset();
        }
    }

    public static bool AllReady(this List<TaskStep> list)
    {
        foreach (TaskStep taskStep in list)
        {
            if (!taskStep.complete)
            {
                return false;
            }
        }
        return true;
    }

    public static void SkipAll(this List<TaskStep> list)
    {
        foreach (TaskStep taskStep in list)
        {
            taskStep.Skip();
        }
    }
}
