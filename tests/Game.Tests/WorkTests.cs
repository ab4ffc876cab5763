/*
 * Tests the frame-driven Work type: each test adds an "EntryPoint" object carrying a WorkFactory,
 * and Frames advances the engine so that started iterators step. The helper iterators end with a
 * result, an exception or a halt, and Parent wraps a child with Important().
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

public class WorkTests : EngineTest
{
	public WorkTests()
	{
		// Created after the base constructor has reset the engine, so each test gets a fresh
		// runner.
		new GameObject("EntryPoint").AddComponent<WorkFactory>();
	}

	static IEnumerator CountTo(int n)
	{
		var i = 0;
		while (i < n) {
			i++;
			yield return null;
		}
		// Work.Exit ends the iterator with i as the work's result.
		yield return Work.Exit(i);
	}

	static IEnumerator Failing()
	{
		yield return null;
		throw new InvalidOperationException("boom");
	}

	static IEnumerator Halting()
	{
		yield return null;
		yield return Work.Halt("no server");
	}

	static IEnumerator Parent(Work child)
	{
		// Important ties the child's outcome to this parent, as the fault and halt tests check.
		yield return child.Important();
		yield return Work.Exit(1);
	}

	[Fact]
	public void WorkRunsOverFramesAndGivesItsResult()
	{
		var work = Work.Do<int>(CountTo(3));
		// CountTo(3) needs more steps than one frame, so the work is not yet complete.
		Frames(1);
		Assert.False(work.IsCompleted);

		// Five more frames cover the three yields and the exit.
		Frames(5);
		Assert.Equal(WorkStatus.RanToCompletion, work.Status);
		Assert.Equal(3, work.Result);
	}

	[Fact]
	public void FaultOfAnImportantSubworkReachesItsParent()
	{
		var parent = Work.Do<int>(Parent(Work.Do(Failing())));
		Frames(5);

		Assert.Equal(WorkStatus.Faulted, parent.Status);
		Assert.IsType<InvalidOperationException>(parent.Exception);
		Assert.Throws<InvalidOperationException>(() => parent.Result);
	}

	[Fact]
	public void HaltOfAnImportantSubworkHaltsItsParent()
	{
		var parent = Work.Do<int>(Parent(Work.Do(Halting())));
		Frames(5);

		Assert.Equal(WorkStatus.Halted, parent.Status);
		Assert.Equal("no server", parent.HaltMessage);
	}

	[Fact]
	public void WaitAllCombinesTheFaultsOfItsWorks()
	{
		var all = Work.WaitAll(Work.Do(Failing()), Work.Do(Failing()), Work.Do<int>(CountTo(2)));
		Frames(6);

		Assert.Equal(WorkStatus.Faulted, all.Status);
		// Both Failing faults are gathered into one MultiException; the successful CountTo adds
		// nothing to it.
		Assert.Equal(2, Assert.IsType<MultiException>(all.Exception).InnerExceptions.Length);
	}

	[Fact]
	public void WorkThatIsNeverStartedReadsAsCreatedUntilItsResultIsSet()
	{
		// A work built with new and never started reads Created; assigning Result makes its value
		// readable.
		var work = new Work<string>();
		Assert.Equal(WorkStatus.Created, work.Status);

		work.Result = "done";
		Assert.Equal("done", work.Result);
		Assert.Equal("ok", Work.FromResult("ok").Result);
	}
}
