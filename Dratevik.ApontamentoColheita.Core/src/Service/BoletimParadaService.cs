/*
 * Manages stop records (BoletimParada), each owning BoletimInsumo children that are saved and
 * removed through BoletimInsumoService. Starting a stop creates and saves a record with the start
 * time and hour meter reading, and finishing it sets the end values and duration and saves again.
 * Saving goes parent first, then children. Removal goes children first, then parent. A separate
 * check tests whether a start and end time fit inside a shift, including shifts that cross
 * midnight.
 */
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Util;
using Dratevik.MobileFramework.Core.Service;
using System;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    public class BoletimParadaService : BaseService<BoletimParada, BoletimParadaEntity>
    {
        /// <summary>
        /// Stays null until IniciaParada first needs it.
        /// </summary>
        private ParadaService _paradaService;
        private BoletimInsumoService _boletimInsumoService;

        public BoletimParadaService():base()
        {
            _dao = new BoletimParadaDao();
            _boletimInsumoService = new BoletimInsumoService();
        }

        public override void Salvar(BoletimParada boletimParada)
        {
            // The parent is saved before the loop. Each child still lacking CodigoBoletimColheita
            // then takes the parent's Codigo as read after this save, and children that already
            // have one keep it.
            base.Salvar(boletimParada);

            if (boletimParada.ListaBoletinsInsumo != null && boletimParada.ListaBoletinsInsumo.Count > 0)
            {
                foreach (var boletimInsumo in boletimParada.ListaBoletinsInsumo)
                {
                    if (!boletimInsumo.CodigoBoletimColheita.HasValue)
                    {
                        boletimInsumo.CodigoBoletimColheita = boletimParada.Codigo;
                    }
                    _boletimInsumoService.Salvar(boletimInsumo);
                }
            }
        }

        /// <summary>
        /// Replaces the stored children with the ones now in ListaBoletinsInsumo. Every stored
        /// child of this Codigo is removed, the current list is saved again without keys, and then
        /// the parent is saved, which runs the child loop of Salvar over the same list once more.
        /// Codigo must have a value, since it is cast to int.
        /// </summary>
        public void SalvaAlteracoesBoletimStartStop(BoletimParada boletimParada)
        {
            //Remove os filhos que não ficaram no objeto
            var lstRemoverBoletins = _boletimInsumoService.ListaBoletinsPorBoletimParada((int)boletimParada.Codigo);
            foreach (var boletim in lstRemoverBoletins)
            {
                _boletimInsumoService.Remover(boletim);
            }

            //Salva os filhos que ficaram no objeto
            if (boletimParada.ListaBoletinsInsumo != null && boletimParada.ListaBoletinsInsumo.Count > 0)
            {
                foreach (var boletimInsumo in boletimParada.ListaBoletinsInsumo)
                {
                    // Clearing the key detaches each current child from any row removed in the
                    // loop above.
                    boletimInsumo.CodigoBoletimInsumoCol = null;
                    boletimInsumo.CodigoBoletimColheita = boletimParada.Codigo;
                    _boletimInsumoService.Salvar(boletimInsumo);
                }
            }
            //Salva o pai
            Salvar(boletimParada);
        }

        /// <summary>
        /// Answers from the stored rows for this Codigo, not from ListaBoletinsInsumo, so unsaved
        /// children do not count.
        /// </summary>
        public bool HasInsumo(BoletimParada boletimParada)
        {
            var lstBoletimInsumo = _boletimInsumoService.ListaBoletinsPorBoletimParada((int)boletimParada.Codigo);

            if (lstBoletimInsumo != null && lstBoletimInsumo.Count > 0)
                return true;

            return false;
        }

        protected override void Insere(BoletimParada boletimParada)
        {
            boletimParada.Codigo = (int?)_dao.Insere(boletimParada);
        }

        public BoletimParada IniciaParada(BoletimColheita boletimColheita, int codigoAssocParada, decimal horimetroInicio)
        {
            if(_paradaService == null)
            {
                _paradaService = new ParadaService();
            }

            //Buscar a parada
            var parada = _paradaService.BuscaPorCodigo(codigoAssocParada);
            var boletimParada = new BoletimParada(boletimColheita);
            boletimParada.ObjParada = parada;
            boletimParada.DataHoraIniOperacao = DateTime.Now;
            boletimParada.DataOperacao = DateTime.Now.Date;
            boletimParada.NumHorimetroIni = horimetroInicio;
            // The new stop is saved here, before it is returned.
            this.Salvar(boletimParada);

            return boletimParada;
        }

        public void FinalizaParada(BoletimParada boletimParada, decimal horimetroFim)
        {
            DateTime dtAgora = DateTime.Now;
            boletimParada.NumHorimetroFim = horimetroFim;
            // The end time is today's date plus the current hour, minute and second, so fractions
            // of a second are dropped.
            boletimParada.DataHoraFimOperacao = DateTime.Today.AddHours(dtAgora.Hour)
                                                              .AddMinutes(dtAgora.Minute)
                                                              .AddSeconds(dtAgora.Second);
            // DataHoraIniOperacao must have a value, because .Value is read directly.
            boletimParada.QtdDuracao = CalculadoraTempo.CalculaQuantidadeDeHorasTotais(boletimParada.DataHoraIniOperacao.Value, boletimParada.DataHoraFimOperacao.Value);

            Salvar(boletimParada);
        }

        public IList<BoletimParada> ListaPorCodigoBoletimColheita(int codigoBoletimColheita)
        {
            return ((BoletimParadaDao)_dao).ListaPorCodigoBoletimColheita(codigoBoletimColheita);
        }

        /// <summary>
        /// When Codigo has no value, nothing is removed, neither the parent nor the children.
        /// Children without CodigoBoletimInsumoCol are skipped.
        /// </summary>
        public override void Remover(BoletimParada boletimParada)
        {
            //Apaga Filhos
            if (boletimParada.Codigo.HasValue)
            {
                var boletimInsumoSevice = new BoletimInsumoService();
                var lstBoletimInsumo = boletimInsumoSevice.ListaBoletinsPorBoletimParada(boletimParada.Codigo.Value);

                if (lstBoletimInsumo != null && lstBoletimInsumo.Count > 0)
                {
                    foreach (var boletimInsumo in lstBoletimInsumo)
                    {
                        if(boletimInsumo.CodigoBoletimInsumoCol.HasValue)
                            boletimInsumoSevice.Remover(boletimInsumo);
                    }
                }
                //Apaga Pai
                base.Remover(boletimParada);
            }
        }

        /// <summary>
        /// Returns true when dataInicio lies in [shift start, shift end) and dataFim lies in [shift
        /// start, shift end]. All four dates and times must be set. Example with shift 22:00 to
        /// 06:00, start 02:00 and end 04:00 on day D: the shift runs from D 22:00 to D+1 06:00, the
        /// start becomes D+1 02:00 and the end D+1 04:00, so the result is true.
        /// </summary>
        public bool IsHorarioBoletimParadaValido(DateTime? dataInicio, DateTime? dataFim, Turno turno)
        {
            DateTime dInicioTurno = dataInicio.Value.Date + turno.HoraInicio.Value.TimeOfDay;

            DateTime dFimTurno = dataFim.Value.Date + turno.HoraFim.Value.TimeOfDay;
            //O turno em questão é noturno, portanto a data final dele é o dia seguinte
            if (dFimTurno.CompareTo(dInicioTurno) < 0)
            {
                dFimTurno = dFimTurno.AddDays(1);
                if (dataInicio.Value.CompareTo(dInicioTurno) < 0)
                {
                    dataInicio = dataInicio.Value.AddDays(1);
                }

                // This runs after dataInicio may have moved, so an end earlier than the start is
                // taken as the next day.
                if(dataFim.Value.CompareTo(dataInicio.Value) < 0)
                {
                    dataFim = dataFim.Value.AddDays(1);
                }
            }

            // Day-shift example, 07:00 to 15:00: a start of 08:00 and an end of 16:00 on the same
            // day fail, because the end is past 15:00.
            if(dataInicio.Value.CompareTo(dInicioTurno) < 0 ||
               dataInicio.Value.CompareTo(dFimTurno) >= 0 ||
               dataFim.Value.CompareTo(dInicioTurno) < 0 ||
               dataFim.Value.CompareTo(dFimTurno) > 0)
            {
               return false;
            }

            return true;
        }
    }
}
