using Xunit;

// LiteDB builds the mapper of a document type on first use in the process, and a second thread may
// read it half built: the tests share that state with the program's global mapper, so they run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
