/*
 * Tests how a list of TaskStep objects is advanced. Each Process call works on the first
 * incomplete step: its start function runs once, then process runs on every call and end runs once
 * it completes. The tests also cover SkipAll, ResetAll and a step that resets itself. Parallel
 * runs are turned off for the assembly, since Game keeps static logs and engine state.
 */
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TaskStepTests
{
    /// <summary>
    /// The frame counter is captured per step, and the step completes on its framesToComplete-th
    /// process call.
    /// </summary>
    static TaskStep Step(List<string> log, string name, int framesToComplete)
    {
        var step = new TaskStep();
        int frames = 0;
        step.start_func = () => log.Add(name + ":start");
        step.process_func = () => { log.Add(name + ":process"); step.complete = ++frames >= framesToComplete; };
        step.end_func = () => log.Add(name + ":end");
        return step;
    }

    [Fact]
    public void Process_runs_only_the_first_incomplete_step_and_finishes_once_all_are_done()
    {
        var log = new List<string>();
        var list = new List<TaskStep> { Step(log, "a", 2), Step(log, "b", 1) };
        int finished = 0;

        // "a" finishes on the second call and "b" on the third, which returns 1. The finish
        // callback waits for the fourth call (returns 2). An empty list returns 0 but calls it at
        // once.
        Assert.Equal(0, list.Process(() => finished++));
        Assert.Equal(0, list.Process(() => finished++));
        Assert.Equal(1, list.Process(() => finished++));
        Assert.Equal(new[] { "a:start", "a:process", "a:process", "a:end", "b:start", "b:process", "b:end" }, log);
        Assert.Equal(0, finished);
        Assert.True(list.AllReady());

        Assert.Equal(2, list.Process(() => finished++));
        Assert.Equal(2, list.Process());
        Assert.Equal(1, finished);
        Assert.Equal(7, log.Count);

        Assert.Equal(0, new List<TaskStep>().Process(() => finished++));
        Assert.Equal(2, finished);
        Assert.True(new List<TaskStep>().AllReady());
    }

    [Fact]
    public void ResetAll_starts_steps_again_and_SkipAll_completes_them_without_their_functions()
    {
        var log = new List<string>();
        var list = new List<TaskStep> { Step(log, "a", 1), Step(log, "b", 5) };
        list.Process();
        list.Process();
        Assert.False(list.AllReady());

        // Skipping marks "b" complete without calling its end function.
        list.SkipAll();
        Assert.True(list.AllReady());
        Assert.DoesNotContain("b:end", log);

        list.ResetAll();
        Assert.False(list.AllReady());
        log.Clear();
        list.Process();
        Assert.Equal(new[] { "a:start", "a:process" }, log.GetRange(0, 2));
    }

    [Fact]
    public void A_step_that_resets_itself_starts_again_and_ends_only_when_it_completes()
    {
        var log = new List<string>();
        var step = new TaskStep();
        int tries = 0;
        step.start_func = () => log.Add("start");
        step.process_func = () =>
        {
            step.complete = true;
            if (++tries < 3) step.Reset();
        };
        step.end_func = () => log.Add("end");
        var list = new List<TaskStep> { step };

        for (int i = 0; i < 5; i++) list.Process();

        Assert.Equal(new[] { "start", "start", "start", "end" }, log);
        step.Process();
        Assert.Single(log, "end");
    }
}
