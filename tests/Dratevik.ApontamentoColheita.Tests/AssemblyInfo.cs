// The app keeps static state (Mvx container, ControleArquivoBanco, SessaoUsuario), so tests run one
// at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
