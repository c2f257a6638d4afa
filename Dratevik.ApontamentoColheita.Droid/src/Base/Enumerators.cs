using Dratevik.ApontamentoColheita.Core.ViewModels;

namespace Dratevik.ApontamentoColheita.Droid.Base
{
    public static class Enumerators
    {
        /// <summary>
        /// Values of ApontamentoStartStopViewModel.StatusAtual, as int constants so that they
        /// compare with it directly. Abastecimento has no status of its own in the view model.
        /// </summary>
        public static class StatusApontamentoEnum
        {
            public const int Producao = ApontamentoStartStopViewModel.StatusProducao;
            public const int Parada = ApontamentoStartStopViewModel.StatusParada;
            public const int Abastecimento = 4;
        }
    }
}
