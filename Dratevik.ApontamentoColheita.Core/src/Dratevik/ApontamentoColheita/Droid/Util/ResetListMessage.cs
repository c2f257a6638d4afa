/*
 * Message sent through the MvvmCross messenger that carries a reset flag and an Equipamento to its
 * subscribers.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using MvvmCross.Plugins.Messenger;
namespace Dratevik.ApontamentoColheita.Droid.Util {
    public class ResetListMessage : MvxMessage {
        /// <summary>
        /// Both values are set only here, and the private setters keep them read-only for
        /// receivers.
        /// </summary>
        public ResetListMessage(object sender, bool resetList, Equipamento equip) : base(sender) {
            ResetList = resetList;
            Equip = equip;
        }

        public bool ResetList {
            get;
            private set;
        }

        public Equipamento Equip {
            get;
            private set;
        }
    }
}
