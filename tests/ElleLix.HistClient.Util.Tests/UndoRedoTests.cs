/*
 * Tests an undo/redo manager that stores undo and redo arguments against an IUndoRedo target,
 * checking call order, the CanUndo and CanRedo flags, and the step limit.
 */
using System.Collections.Generic;
using Xunit;

namespace ElleLix.HistClient.Util.Tests
{
    public class UndoRedoTests
    {
        /// <summary>
        /// Logs each call as its kind plus its argument, so assertions can check exactly which
        /// steps the manager replayed and in what order.
        /// </summary>
        private class Document : IUndoRedo
        {
            public List<string> Calls = new List<string>();
            public void Undo(object argument) { Calls.Add("undo " + argument); }
            public void Redo(object argument) { Calls.Add("redo " + argument); }
        }

        [Fact]
        public void UndoesAndRedoesInReverseOrder()
        {
            Document document = new Document();
            aaUndoRedoManager manager = new aaUndoRedoManager(10);
            Assert.False(manager.CanUndo);
            manager.Add(document, "u1", "r1");
            manager.Add(document, "u2", "r2");

            manager.Undo();
            manager.Undo();
            // Only two steps exist, so the expected log shows that this third Undo adds no call.
            manager.Undo();
            // Redo replays the step undone last, passing its redo argument r1.
            manager.Redo();

            Assert.Equal(new[] { "undo u2", "undo u1", "redo r1" }, document.Calls);
            Assert.True(manager.CanUndo);
            Assert.True(manager.CanRedo);
        }

        [Fact]
        public void AddingAfterUndoDropsTheRedoTail()
        {
            Document document = new Document();
            aaUndoRedoManager manager = new aaUndoRedoManager(10);
            manager.Add(document, "u1", "r1");
            manager.Add(document, "u2", "r2");
            manager.Undo();
            // The expected log shows that this Add discards the undone u2 step, so the next undos
            // run u3 and then u1.
            manager.Add(document, "u3", "r3");

            Assert.False(manager.CanRedo);
            manager.Undo();
            manager.Undo();
            Assert.Equal(new[] { "undo u2", "undo u3", "undo u1" }, document.Calls);
        }

        [Fact]
        public void KeepsOnlyTheMaximumNumberOfSteps()
        {
            Document document = new Document();
            // Capacity 2 with three adds drops the oldest step (u1), leaving only u3 and u2 to
            // undo.
            aaUndoRedoManager manager = new aaUndoRedoManager(2);
            manager.Add(document, "u1", "r1");
            manager.Add(document, "u2", "r2");
            manager.Add(document, "u3", "r3");

            manager.Undo();
            manager.Undo();
            Assert.False(manager.CanUndo);
            Assert.Equal(new[] { "undo u3", "undo u2" }, document.Calls);
        }
    }
}
