using Xunit;

// The device tests talk over sockets on 127.0.0.1 with the devices' own timers; run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
