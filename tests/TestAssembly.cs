// Tests share one process under Mono: WinForms, the node-type catalogue and the ports they open are not
// safe to use from several tests at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
