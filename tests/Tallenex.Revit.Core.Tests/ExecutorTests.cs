/*
 * Checks that the executor runs work on the host's API thread inside a transaction, and that one
 * failed action does not stop the actions after it.
 */
using Autodesk.Revit.DB;
using Xunit;

namespace Tallenex.Revit.Core.Tests
{
    public class ExecutorTests
    {
        [Fact]
        public async Task Run_executes_on_the_api_thread_inside_one_transaction()
        {
            using var model = new TestModel();
            var testThread = Environment.CurrentManagedThreadId;

            var (thread, modifiable) = await model.Exe.Run(() => (Environment.CurrentManagedThreadId, model.Doc.IsModifiable));
            // The Document overload is expected to receive the executor's own document.
            var sameDocument = await model.Exe.Run((Document d) => d == model.Doc);

            Assert.NotEqual(testThread, thread);
            Assert.True(modifiable);
            Assert.True(sameDocument);
        }

        [Fact]
        public async Task A_failing_action_keeps_its_exception_and_the_others_still_run()
        {
            using var model = new TestModel();

            // The Action cast makes the throwing lambda resolve to the overload that returns no
            // result.
            var failing = model.Exe.Run(new Action(() => throw new InvalidOperationException("boom")));
            var next = model.Exe.Run(() => 42);

            // The fault comes back through this action's own task.
            await Assert.ThrowsAsync<InvalidOperationException>(() => failing);
            Assert.Equal(42, await next);
        }
    }
}
