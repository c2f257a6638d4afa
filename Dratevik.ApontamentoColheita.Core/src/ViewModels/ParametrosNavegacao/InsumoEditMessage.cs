/*
 * Messenger message carrying a list position, a BoletimInsumo, or both, chosen by constructor;
 * whichever is not passed stays null, and both can only be set inside the class.
 */
using MvvmCross.Plugins.Messenger;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ParametrosNavegacao
{
    public class InsumoEditMessage : MvxMessage
    {
        public int? PosicaoBoletimNaLista { get; private set; }
        public BoletimInsumo BoletimInsumo { get; private set; }

        public InsumoEditMessage(object sender, int? posicaoBoletimNaLista) : base(sender)
        {
            this.PosicaoBoletimNaLista = posicaoBoletimNaLista;
        }

        public InsumoEditMessage(object sender, int? posicaoBoletimNaLista, BoletimInsumo boletimInsumo) : this(sender, posicaoBoletimNaLista)
        {
            this.BoletimInsumo = boletimInsumo;
        }

        public InsumoEditMessage(object sender, BoletimInsumo boletimInsumo) : base(sender)
        {
            this.BoletimInsumo = boletimInsumo;
        }
    }
}
