/*
 * Cogs and operations for the tests. The receivers make int lists or in-memory files, and the
 * senders record what reaches them in public fields that tests read after a run. A decision, a
 * retry strategy and a notifier complete the set. Constructor defaults apply unless an option or
 * config overrides them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UConnector.Api.V1;
using UConnector.Config;
using UConnector.Framework;
using UConnector.IO;

namespace UConnector.Tests
{
    // Cogs and operations that the tests build and run through the program's own classes.
    public class Numbers : Configurable, IReceiver<List<int>>
    {
        public Numbers() { Count = 5; }
        public int Count { get; set; }
        /// <summary>
        /// Count 5 gives [1, 2, 3, 4, 5], and Count 0 gives an empty list. A negative Count makes
        /// Enumerable.Range throw ArgumentOutOfRangeException.
        /// </summary>
        public List<int> Receive() { return Enumerable.Range(1, Count).ToList(); }
    }

    public class Multiply : Configurable, ITransformer<List<int>, List<int>>
    {
        public Multiply() { Factor = 2; }
        public int Factor { get; set; }
        public DayOfWeek Day { get; set; }
        [Required] public string Unit { get; set; }
        public List<int> Execute(List<int> input) { return input.Select(x => x * Factor).ToList(); }
    }

    public class Collector : Configurable, ISender<IEnumerable<int>>, IMetadata
    {
        public List<List<int>> Sent = new List<List<int>>();
        public IDictionary<string, object> Meta { get; set; }
        /// <summary>
        /// ToList copies each input, so the recorded list does not follow later changes to the
        /// source.
        /// </summary>
        public void Send(IEnumerable<int> input) { Sent.Add(input.ToList()); }
    }

    public class IntCollector : Configurable, ISender<int>, IMetadata
    {
        public List<int> Sent = new List<int>();
        public List<IDictionary<string, object>> Metas = new List<IDictionary<string, object>>();
        public IDictionary<string, object> Meta { get; set; }
        public int Failures { get; set; }

        public void Send(int input)
        {
            // Post-decrement with Failures 2: the first call (2 to 1) and the second (1 to 0)
            // throw, and the third sends. Afterwards Failures keeps falling below zero with no
            // effect.
            if (Failures-- > 0) throw new InvalidOperationException("send failed");
            Sent.Add(input);
            Metas.Add(Meta);
        }
    }

    /// <summary>
    /// A separate type, so that Cog&lt;TrueCollector&gt; finds the sub-operation's sender apart
    /// from the main IntCollector.
    /// </summary>
    public class TrueCollector : IntCollector { }

    public class PassInt : ITransformer<int, int>
    {
        public int Execute(int input) { return input; }
    }

    public class IsEven : IDecision<int>, IMetadata
    {
        public IDictionary<string, object> Meta { get; set; }
        public bool Decide(int input)
        {
            // Meta must already be set, or this indexer throws NullReferenceException. The stored
            // item is what the test later reads from TrueCollector.Metas.
            Meta["decided"] = input;
            return input % 2 == 0;
        }
    }

    public class Retries : Configurable, IRetryStrategy
    {
        public Retries() { Max = 2; }
        public int Max { get; set; }
        /// <summary>
        /// The bound is inclusive: with Max 2, iterations 1 and 2 retry and 3 does not.
        /// </summary>
        public bool Retry(int retryIterationNumber) { return retryIterationNumber <= Max; }
    }

    public class Notifier : Configurable, IExceptionNotifier
    {
        public List<Exception> Exceptions = new List<Exception>();
        public string Label { get; set; }
        public void Notify(Exception exception) { Exceptions.Add(exception); }
    }

    public class FilesReceiver : IReceiver<IEnumerable<WorkFile>>
    {
        /// <summary>
        /// One value per test process, so this run's file names can be told apart in the Persisted
        /// folder.
        /// </summary>
        public static string Prefix = Guid.NewGuid().ToString("N");

        public IEnumerable<WorkFile> Receive()
        {
            // ToList creates the streams once, so every later enumeration sees the same WorkFile
            // objects.
            return new[] { "a.txt", "b.txt" }.Select(name =>
                {
                    var stream = new MemoryStream();
                    var bytes = Encoding.UTF8.GetBytes("content of " + name);
                    stream.Write(bytes, 0, bytes.Length);
                    return new WorkFile(stream, Prefix + name, "in");
                }).ToList();
        }
    }

    public class UpperCase : ITransformer<IEnumerable<WorkFile>, IEnumerable<WorkFile>>
    {
        public IEnumerable<WorkFile> Execute(IEnumerable<WorkFile> input)
        {
            // Reads each stream to its end, uppercases the text and wraps it in a new stream under
            // the same name, with "out" as the last argument.
            return input.Select(x => new WorkFile(new MemoryStream(Encoding.UTF8.GetBytes(new StreamReader(x.Stream).ReadToEnd().ToUpper())), x.Name, "out")).ToList();
        }
    }

    public class FilesCollector : ISender<IEnumerable<WorkFile>>
    {
        public Dictionary<string, string> Sent = new Dictionary<string, string>();
        public void Send(IEnumerable<WorkFile> input)
        {
            // Keyed by file name, so a later file with the same name overwrites the earlier one.
            foreach (var file in input) Sent[file.Name] = new StreamReader(file.Stream).ReadToEnd();
        }
    }

    public class FilesOperation : Operation
    {
        protected override IOperation BuildOperation()
        {
            return FluentOperationBuilder.Receive<FilesReceiver>().Transform<UpperCase>().Send<FilesCollector>().ToOperation();
        }
    }

    public class BatchOperation : Operation
    {
        protected override IOperation BuildOperation()
        {
            return FluentOperationBuilder.Receive<Numbers>().Debatch().Batch(2).Send<Collector>().ToOperation();
        }
    }

    public class EvenOperation : Operation
    {
        protected override IOperation BuildOperation()
        {
            // A sub-operation has no receiver. It takes the items the Decision hands to it.
            return FluentOperationBuilder.CreateSubOperation().Transform<PassInt>().Send<TrueCollector>().ToOperation();
        }
    }

    public class DecisionOperation : Operation
    {
        protected override IOperation BuildOperation()
        {
            // Items that IsEven accepts go to EvenOperation, and the rest go on to IntCollector.
            return FluentOperationBuilder.Receive<Numbers>().Debatch().Decision<IsEven, EvenOperation>().Send<IntCollector>().ToOperation();
        }
    }

    public class RetryOperation : Operation
    {
        protected override IOperation BuildOperation()
        {
            return FluentOperationBuilder.Receive<Numbers>().WithOption(x => x.Count = 1).Debatch()
                .Send<IntCollector>().WithRetryStrategy<Retries>().WithExceptionNotifier<Notifier>().ToOperation();
        }
    }

    public class OptionsOperation : Operation
    {
        protected override IOperation BuildOperation()
        {
            // Options are set by lambda or by property name. Each WithConfiguration names the part
            // before it, and the numbers conf also gets the description "the input".
            return FluentOperationBuilder.Receive<Numbers>().WithOption(x => x.Count = 4).WithConfiguration("numbers", "the input")
                .Transform<Multiply>().WithOption("Factor", 3).WithConfiguration("multiply")
                .Send<Collector>().WithConfiguration<Collector>("collector")
                .WithRetryStrategy<Retries>().WithOption(x => x.Max = 5).WithConfiguration("retries")
                .WithExceptionNotifier<Notifier>().WithOption("Label", "mail").WithConfiguration("notifier")
                .ToOperation();
        }
    }
}
