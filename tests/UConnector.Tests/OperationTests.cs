/*
 * Runs the operations from TestCogs end to end through the object factory, engine and retry queue,
 * then reads the results back from the cogs in the operation's configuration or steps. Run mirrors
 * one scheduled execution, and Cog finds the single configured cog of a type. The tests cover
 * files and persistence, debatch and batch, decisions, retries, step-order validation and options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UConnector.Config;
using UConnector.Extensions;
using UConnector.Framework;
using UConnector.Steps;
using UConnector.Validatation;
using Xunit;

namespace UConnector.Tests
{
    public class OperationTests
    {
        // Runs an operation as StepJob does: an engine of the factory, with a retry queue of its factory.
        internal static IOperation Run(Type operationType, Action<IOperation> prepare = null, ISendRetryQueue queue = null)
        {
            var operation = ObjectFactory.CreateOperation(operationType);
            // prepare runs on the new operation before execution, so a test can set cog state,
            // such as IntCollector.Failures, that the run then sees.
            prepare?.Invoke(operation);
            var engine = ObjectFactory.Resolve<IOperationEngineFactory>().Create();
            // A queue passed in by the caller lets two runs share one retry queue and lets the
            // test inspect it afterwards.
            engine.SendRetryQueue = queue ?? ObjectFactory.Resolve<ISendRetryQueueFactory>().Create();
            engine.Execute(operation);
            return operation;
        }

        internal static T Cog<T>(IOperation operation)
        {
            // Single throws when no cog of type T exists or when more than one does. Subclasses
            // match too, so IntCollector also matches a TrueCollector.
            return operation.GetConfiguration().OfType<T>().Single();
        }

        [Fact]
        public void ReceivesTransformsAndSendsFilesAndPersistsWhatWasReceived()
        {
            var operation = Run(typeof(FilesOperation));

            var sent = (FilesCollector)operation.FirstStep.GetAllDescendantSteps().OfType<SendStep>().Single().GetCog();
            // FilesReceiver yields "content of a.txt". UpperCase turns it into "CONTENT OF A.TXT",
            // and FilesCollector keys it by the prefixed name.
            Assert.Equal("CONTENT OF A.TXT", sent.Sent[FilesReceiver.Prefix + "a.txt"]);
            Assert.Equal("CONTENT OF B.TXT", sent.Sent[FilesReceiver.Prefix + "b.txt"]);

            // The run-wide prefix picks only this run's files out of Persisted. The lowercase text
            // shows that the received content was stored, not the uppercased output.
            var persisted = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Persisted"), FilesReceiver.Prefix + "*", SearchOption.AllDirectories);
            Assert.Equal(2, persisted.Length);
            Assert.Equal(Path.GetDirectoryName(persisted[0]), Path.GetDirectoryName(persisted[1]));
            Assert.Contains("content of b.txt", persisted.Select(File.ReadAllText));
        }

        [Fact]
        public void EngineFactoryAndRetryQueueFactoryGiveEachRunItsOwn()
        {
            var engines = ObjectFactory.Resolve<IOperationEngineFactory>();
            var queues = ObjectFactory.Resolve<ISendRetryQueueFactory>();
            Assert.IsType<OperationEngine>(engines.Create());
            Assert.NotSame(engines.Create(), engines.Create());
            Assert.NotSame(queues.Create(), queues.Create());
        }

        [Fact]
        public void DebatchHandsOnEachItemAndBatchGathersThemInListsOfAtMostN()
        {
            var operation = Run(typeof(BatchOperation));
            ObjectFactory.Resolve<OperationValidater>().Validate(operation);

            // Numbers gives 1..5 by default. Debatch hands on each int, and Batch(2) regroups
            // them, with the leftover 5 sent as a short last list.
            Assert.Equal(new[] { new List<int> { 1, 2 }, new List<int> { 3, 4 }, new List<int> { 5 } }, Cog<Collector>(operation).Sent);
        }

        [Fact]
        public void DecisionSendsTrueItemsToTheTrueStepWithItsMetadataAndOthersOn()
        {
            var operation = Run(typeof(DecisionOperation));

            var trueCollector = Cog<TrueCollector>(operation);
            Assert.Equal(new[] { 2, 4 }, trueCollector.Sent);
            // Metas[1] is the metadata recorded for the second true item, 4.
            Assert.Equal(4, trueCollector.Metas[1]["decided"]);
            // The predicate skips TrueCollector, which is also an IntCollector, leaving the sender
            // of the odd items.
            Assert.Equal(new[] { 1, 3, 5 }, operation.GetConfiguration().OfType<IntCollector>().Single(x => !(x is TrueCollector)).Sent);
        }

        [Fact]
        public void FailedSendIsNotifiedAndRetriedWhileTheStrategyAllows()
        {
            var queue = ObjectFactory.Resolve<ISendRetryQueueFactory>().Create();
            // Numbers sends the single item 1. With two failures set, the test expects the third
            // attempt to succeed after two notifications, leaving nothing to retry.
            var operation = Run(typeof(RetryOperation), op => Cog<IntCollector>(op).Failures = 2, queue);
            Assert.Equal(new[] { 1 }, Cog<IntCollector>(operation).Sent);
            Assert.Equal(2, ((Notifier)operation.ExceptionNotifier).Exceptions.Count);
            Assert.False(queue.HasRetryWorkItems());

            // With ten failures and Retries.Max 2, the test expects three failed attempts, after
            // which the item stays in the shared queue.
            operation = Run(typeof(RetryOperation), op => Cog<IntCollector>(op).Failures = 10, queue);
            Assert.Empty(Cog<IntCollector>(operation).Sent);
            Assert.Equal(3, ((Notifier)operation.ExceptionNotifier).Exceptions.Count);
            Assert.True(queue.HasRetryWorkItems());
        }

        [Fact]
        public void ValidaterRejectsTwoDebatchingOrTwoBatchingStepsInARow()
        {
            var validater = ObjectFactory.Resolve<OperationValidater>();
            var debatching = new InternalOperation("d", new DebatchingStep<List<int>>(new DebatchingStep<List<int>>()));
            var batching = new InternalOperation("b", new BatchingStep<int>(2) { NextStep = new BatchingStep<int>(2) });

            Assert.Contains("debatching", Assert.Throws<Exception>(() => validater.Validate(debatching)).Message);
            Assert.Contains("batching", Assert.Throws<Exception>(() => validater.Validate(batching)).Message);
        }

        [Fact]
        public void OptionsAndConfigurationReachTheLastCogTheRetryStrategyAndTheNotifier()
        {
            var operation = Run(typeof(OptionsOperation));

            // Count 4 gives 1..4, and Factor 3 gives 3, 6, 9, 12, all arriving at Collector as one
            // list.
            Assert.Equal(new[] { new List<int> { 3, 6, 9, 12 } }, Cog<Collector>(operation).Sent);
            Assert.Equal(new[] { "numbers", "multiply", "collector" }, operation.GetConfiguration().Select(x => x.Name));
            Assert.Equal("the input", Cog<Numbers>(operation).Description);
            var retries = (Retries)operation.RetryStrategy;
            var notifier = (Notifier)operation.ExceptionNotifier;
            Assert.Equal(new object[] { 5, "retries", "mail", "notifier" }, new object[] { retries.Max, retries.Name, notifier.Label, notifier.Name });
        }
    }
}
