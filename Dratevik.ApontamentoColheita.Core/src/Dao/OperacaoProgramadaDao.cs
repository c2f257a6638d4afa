/*
 * Reads programmed operations from the local SQLite database, narrows them to those the session
 * user may see, and packages them into labelled groups for display. Most public listings open
 * their own connection, take the user from SessaoUsuario<Usuario>, and call one of the two
 * ListaOperacoesProgramadasFiltradas overloads, with or without a front code. They then hand the
 * result to a private grouper keyed by location, service order, operation or activity. The
 * string-keyed groupers share ListaOperacoesAgrupadas, which turns each entity into its POCO
 * through the converter set in the constructor. FiltrarOperacoesParametroEquipamento is a separate
 * pass over lists those groupers have already built.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;
using MoreLinq;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    /// <summary>
    /// Data access for OperacaoProgramada; _pathSQLite and _converter are inherited from BaseDao,
    /// and _converter maps OperacaoProgramadaEntity rows to POCOs.
    /// </summary>
    public class OperacaoProgramadaDao : BaseDao<OperacaoProgramada, OperacaoProgramadaEntity>
    {
        public OperacaoProgramadaDao()
        {
            // Every method that calls EntityToPOCO depends on this converter, so it must be
            // assigned before any listing runs.
            _converter = new OperacaoProgramadaConverter();
        }

        /// <summary>
        /// Builds one AgrupamentoTalhao per project, holding the distinct plots (region, project,
        /// plot code) that appear in the user's filtered operations. For example, operations 5 and
        /// 6 in the same region, project and plot yield a single Talhao under that project.
        /// </summary>
        public IList<AgrupamentoTalhao> ListaTalhoesAgrupadosPorProjeto()
        {
            List<AgrupamentoTalhao> agrupamentosTalhao = new List<AgrupamentoTalhao>();
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var usuarioLogado = SessaoUsuario<Usuario>.Usuario;

                // The non-leader filter joins several tables and can return the same operation
                // more than once, so DistinctBy keeps only the first row per Codigo before
                // grouping.
                var gruposQuery = from operacao in ListaOperacoesProgramadasFiltradas(usuarioLogado, connection).DistinctBy(o => o.Codigo)
                                  group operacao by operacao.Projeto into g
                                  select g;

                foreach (var grupo in gruposQuery)
                {
                    var key = grupo.Key;
                    var agrupador = new AgrupamentoTalhao();
                    agrupador.Agrupador = key;
                    foreach (var item in grupo)
                    {

                        // Projeto comes from the group key and the other fields from the
                        // operation, so every plot in this group carries the group's project.
                        Talhao talhao = new Talhao
                        {
                            Regiao = item.Regiao,
                            Codigo = item.Talhao,
                            Projeto = key
                        };
                        // A new Talhao instance is built for each row, so duplicates are found by
                        // comparing the three fields. Two different operations on the same plot
                        // add it only once.
                        if (!agrupador.Any(x => x.Regiao == talhao.Regiao && x.Projeto == talhao.Projeto && x.Codigo == talhao.Codigo))
                        {
                            agrupador.Add(talhao);
                        }
                    }
                    agrupamentosTalhao.Add(agrupador);
                }
            }
            return agrupamentosTalhao;
        }

        /// <summary>
        /// Same as the project listing, but groups by region, so one plot can appear under several
        /// regions if its operations name different regions.
        /// </summary>
        public IList<AgrupamentoTalhao> ListaTalhoesAgrupadosPorRegiao()
        {
            List<AgrupamentoTalhao> agrupamentosTalhao = new List<AgrupamentoTalhao>();
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var usuarioLogado = SessaoUsuario<Usuario>.Usuario;

                var gruposQuery = from operacao in ListaOperacoesProgramadasFiltradas(usuarioLogado, connection).DistinctBy(o => o.Codigo)
                                  group operacao by operacao.Regiao into g
                                  select g;

                foreach (var grupo in gruposQuery)
                {
                    var key = grupo.Key;
                    var agrupador = new AgrupamentoTalhao();
                    agrupador.Agrupador = key;
                    foreach (var item in grupo)
                    {

                        Talhao talhao = new Talhao()
                        {
                            Regiao = key,
                            Codigo = item.Talhao,
                            Projeto = item.Projeto
                        };
                        if (!agrupador.Any(x => x.Regiao == talhao.Regiao && x.Projeto == talhao.Projeto && x.Codigo == talhao.Codigo))
                        {
                            agrupador.Add(talhao);
                        }
                    }
                    agrupamentosTalhao.Add(agrupador);
                }
            }
            return agrupamentosTalhao;
        }

        /// <summary>
        /// Groups by plot location only the operations tied to the given operation front. It
        /// returns null, not an empty list, when nothing matches.
        /// </summary>
        public IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorTalhao(int cdFrenteOperacao)
        {
            IList<AgrupamentoOperacoesProgramadas> agrupamentosOperacao = null;
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var usuarioLogado = SessaoUsuario<Usuario>.Usuario;
                var listaOperacoesFiltradas = ListaOperacoesProgramadasFiltradas(usuarioLogado, connection, cdFrenteOperacao);
                agrupamentosOperacao = ListaAgrupamentosPorTalhao(listaOperacoesFiltradas, usuarioLogado);
            }
            return agrupamentosOperacao;
        }

        /// <summary>
        /// Groups by plot location all the operations the user may see, regardless of front. It
        /// returns null when nothing matches.
        /// </summary>
        public IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorTalhao()
        {
            IList<AgrupamentoOperacoesProgramadas> agrupamentosOperacao = null;
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var usuarioLogado = SessaoUsuario<Usuario>.Usuario;

                var listaOperacoesFiltradas = ListaOperacoesProgramadasFiltradas(usuarioLogado, connection);
                agrupamentosOperacao = ListaAgrupamentosPorTalhao(listaOperacoesFiltradas, usuarioLogado);
            }
            return agrupamentosOperacao;
        }

        /// <summary>
        /// Groups by the value triple Regiao, Projeto, Talhao; anonymous-type keys compare field by
        /// field. Each group is converted to POCOs and labelled with the first operation's Local.
        /// No DistinctBy is applied here, so an operation returned several times by the joins
        /// appears that many times in its group.
        /// </summary>
        private IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorTalhao(IEnumerable<OperacaoProgramadaEntity> listaOperacoesFiltradas, Usuario usuarioLogado)
        {
            List<AgrupamentoOperacoesProgramadas> agrupamentosOperacao = null;
            IEnumerable<IGrouping<object, OperacaoProgramadaEntity>> queryGrupos = null;
            queryGrupos = listaOperacoesFiltradas.GroupBy(operacao => new { operacao.Regiao, operacao.Projeto, operacao.Talhao });
            // Count() enumerates the grouping once and the foreach enumerates it again, so the
            // underlying join query runs twice. When the count is zero, agrupamentosOperacao stays
            // null and null is returned.
            if (queryGrupos != null && queryGrupos.Count() > 0)
            {
                agrupamentosOperacao = new List<AgrupamentoOperacoesProgramadas>();
                foreach (var item in queryGrupos)
                {
                    var key = item.Key;
                    var agrupador = new AgrupamentoOperacoesProgramadas();
                    foreach (var operacaoProgramadaEntity in item)
                    {
                        OperacaoProgramada operacaoProgramada = _converter.EntityToPOCO(operacaoProgramadaEntity);
                        agrupador.Add(operacaoProgramada);
                    }
                    // GroupBy never yields an empty group, so index 0 always exists. The label
                    // relies on the converter filling Local on the POCO.
                    agrupador.Agrupador = agrupador[0].Local;
                    agrupamentosOperacao.Add(agrupador);
                }
            }

            return agrupamentosOperacao;
        }

        /// <summary>
        /// Groups the service orders of one operation front, applying the leader or operator rule
        /// in the private overload.
        /// </summary>
        public IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorOrdemServico(int cdFrenteOperacao)
        {
            IList<AgrupamentoOperacoesProgramadas> agrupamentosOperacao = null;
            var funcionarioDao = new FuncionarioDao();
            var usuarioLogado = SessaoUsuario<Usuario>.Usuario;
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var listaOperacoesProgramadasEntity = ListaOperacoesProgramadasFiltradas(usuarioLogado, connection, cdFrenteOperacao);
                agrupamentosOperacao = ListaAgrupamentosPorOrdemServico(listaOperacoesProgramadasEntity, usuarioLogado);
            }
            return agrupamentosOperacao;
        }

        /// <summary>
        /// Same as the front-specific overload, but over every front the user may see.
        /// </summary>
        public IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorOrdemServico()
        {
            IList<AgrupamentoOperacoesProgramadas> agrupamentosOperacao = null;
            var funcionarioDao = new FuncionarioDao();
            var usuarioLogado = SessaoUsuario<Usuario>.Usuario;
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var listaOperacoesProgramadasEntity = ListaOperacoesProgramadasFiltradas(usuarioLogado, connection);
                agrupamentosOperacao = ListaAgrupamentosPorOrdemServico(listaOperacoesProgramadasEntity, usuarioLogado);
            }
            return agrupamentosOperacao;
        }

        /// <summary>
        /// Groups operations by DescricaoOS after a role-dependent filter. A leader keeps any
        /// operation whose TipAtividade and FlagMecanizado are both non-null. Other users also need
        /// TipAtividade other than "M" and FlagMecanizado equal to "S". For example, ("A","S")
        /// passes for both roles, while ("M","S") and ("A","N") pass only for a leader.
        /// </summary>
        IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorOrdemServico(IEnumerable<OperacaoProgramadaEntity> listaOperacoesFiltradas, Usuario usuarioLogado)
        {
            IEnumerable<IGrouping<string, OperacaoProgramadaEntity>> queryGrupos = null;
            queryGrupos = listaOperacoesFiltradas.GroupBy(operacao => operacao.DescricaoOS);

            if (usuarioLogado.IsLider)
                queryGrupos = listaOperacoesFiltradas.Where(operacao => operacao.TipAtividade != null && operacao.FlagMecanizado != null) //Lider pode visualizar todas as ordensServico
                    .GroupBy(operacao => operacao.DescricaoOS);
            else
                queryGrupos = listaOperacoesFiltradas.Where(operacao => operacao.TipAtividade != null && !operacao.TipAtividade.Equals("M") && operacao.FlagMecanizado != null && operacao.FlagMecanizado.Equals("S")) //Operadores só podem ver as ordensServico que são de atividade e forem do tipo mecanizada
                    .GroupBy(operacao => operacao.DescricaoOS);

            // The string comparisons above are ordinal and case-sensitive, so "s" does not count
            // as "S".
            return ListaOperacoesAgrupadas(queryGrupos);
        }

        /// <summary>
        /// Groups the operations of one front by their operation description.
        /// </summary>
        public IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorOperacao(int cdFrenteOperacao)
        {
            IList<AgrupamentoOperacoesProgramadas> agrupamentosOperacao = null;
            var usuarioLogado = SessaoUsuario<Usuario>.Usuario;
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var empresa = connection.Table<OperacaoProgramadaEntity>().ToList();
                var usuario = connection.Table<UsuarioUnidadeGestaoEntity>().ToList();

                // The filtered sequence is a lazy query, but it runs over lists already read into
                // memory, so it does not depend on the connection staying open.
                IEnumerable<OperacaoProgramadaEntity> listaOperacoesProgramadasEntity = ListaOperacoesProgramadasFiltradas(usuarioLogado, connection, cdFrenteOperacao);
                agrupamentosOperacao = ListaAgrupamentosPorOperacao(listaOperacoesProgramadasEntity, usuarioLogado);
            }
            return agrupamentosOperacao;
        }

        /// <summary>
        /// When the system parameter COL.APONT.FILTRO_EQUIPAMENTO has Valor "2", each group keeps
        /// only the operations linked to the given equipment family, and groups left empty are
        /// dropped. With any other value, no such parameter row, or a failed parameter query, the
        /// input list is returned unchanged.
        /// </summary>
        public IList<AgrupamentoOperacoesProgramadas> FiltrarOperacoesParametroEquipamento(IList<AgrupamentoOperacoesProgramadas> listaOperacoes, int cdFamiliaEquipamento)
        {
            IList<AgrupamentoOperacoesProgramadas> listaAgrupamentosOperacaoFiltradas = new List<AgrupamentoOperacoesProgramadas>();
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                IList<SisParametroEntity> listaParametros = new List<SisParametroEntity>();
                try
                {
                    // If this query throws SQLiteException, listaParametros stays an empty list,
                    // so the else branch returns the input without filtering.
                    listaParametros = connection.Table<SisParametroEntity>().Where(x => x.Descricao == "COL.APONT.FILTRO_EQUIPAMENTO").ToList();
                }
                catch (SQLiteException)
                {

                }

                // Only the first matching parameter row is consulted, and the comparison is
                // against the exact string "2".
                if (listaParametros != null && listaParametros.Count > 0 && listaParametros[0].Valor == "2")
                {
                    // Loads all links for this equipment family once, then uses them for every
                    // group below.
                    var assocFamilias = connection.Table<AssocFamiliaEquipOpeProgEntity>().Where(x => x.CodigoFamiliaEquipamento == cdFamiliaEquipamento).ToList();
                    foreach (var item in listaOperacoes)
                    {
                        var key = item.Agrupador;
                        // Keeps an operation only if some link has CodigoOperacaoProgramadaCol
                        // equal to its Codigo. For example, with links to codes 10 and 12, a group
                        // holding operations 10 and 11 becomes a new group holding only 10.
                        var opsProgramadas = item.Where(o => assocFamilias.Any(x => x.CodigoOperacaoProgramadaCol == o.Codigo)).ToList();
                        if (opsProgramadas != null && opsProgramadas.Count > 0)
                        {
                            var agrupador = new AgrupamentoOperacoesProgramadas();
                            foreach (var operacaoProgramadaEntity in opsProgramadas)
                            {
                                agrupador.Add(operacaoProgramadaEntity);
                            }
                            // The filtered group keeps the original label, so callers see the same
                            // group names minus the emptied ones.
                            agrupador.Agrupador = key;
                            listaAgrupamentosOperacaoFiltradas.Add(agrupador);
                        }
                    }
                }
                else
                {
                    // The caller's own list instance is returned here rather than a copy, so
                    // changing the result also changes the argument.
                    listaAgrupamentosOperacaoFiltradas = listaOperacoes;
                }
            }
            return listaAgrupamentosOperacaoFiltradas;
        }

        /// <summary>
        /// Groups by operation description all operations the user may see, across every front.
        /// </summary>
        public IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorOperacao()
        {
            IList<AgrupamentoOperacoesProgramadas> agrupamentosOperacao = null;
            var usuarioLogado = SessaoUsuario<Usuario>.Usuario;
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var empresa = connection.Table<OperacaoProgramadaEntity>().ToList();
                var usuario = connection.Table<UsuarioUnidadeGestaoEntity>().ToList();

                IEnumerable<OperacaoProgramadaEntity> listaOperacoesProgramadasEntity = ListaOperacoesProgramadasFiltradas(usuarioLogado, connection);
                agrupamentosOperacao = ListaAgrupamentosPorOperacao(listaOperacoesProgramadasEntity, usuarioLogado);
            }
            return agrupamentosOperacao;
        }

        /// <summary>
        /// Grouping by DescricaoOperacao adds no filter beyond the user filter already applied. An
        /// empty input gives an empty list.
        /// </summary>
        IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorOperacao(IEnumerable<OperacaoProgramadaEntity> listaOperacoesFiltradas, Usuario usuarioLogado)
        {
            IEnumerable<IGrouping<string, OperacaoProgramadaEntity>> queryGrupos = null;
            queryGrupos = listaOperacoesFiltradas.GroupBy(operacao => operacao.DescricaoOperacao);
            return ListaOperacoesAgrupadas(queryGrupos);
        }

        /// <summary>
        /// Groups the operations of one front by activity.
        /// </summary>
        public IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorAtividade(int cdFrenteOperacao)
        {
            IList<AgrupamentoOperacoesProgramadas> agrupamentosOperacao = null;
            var usuarioLogado = SessaoUsuario<Usuario>.Usuario;
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var empresa = connection.Table<OperacaoProgramadaEntity>().ToList();
                var usuario = connection.Table<UsuarioUnidadeGestaoEntity>().ToList();

                IEnumerable<OperacaoProgramadaEntity> listaOperacoesProgramadasEntity = ListaOperacoesProgramadasFiltradas(usuarioLogado, connection, cdFrenteOperacao);
                agrupamentosOperacao = ListaAgrupamentosPorAtividade(listaOperacoesProgramadasEntity, usuarioLogado);
            }
            return agrupamentosOperacao;
        }

        /// <summary>
        /// Groups by activity all operations the user may see, across every front.
        /// </summary>
        public IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorAtividade()
        {
            IList<AgrupamentoOperacoesProgramadas> agrupamentosOperacao = null;
            var usuarioLogado = SessaoUsuario<Usuario>.Usuario;
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var empresa = connection.Table<OperacaoProgramadaEntity>().ToList();
                var usuario = connection.Table<UsuarioUnidadeGestaoEntity>().ToList();

                IEnumerable<OperacaoProgramadaEntity> listaOperacoesProgramadasEntity = ListaOperacoesProgramadasFiltradas(usuarioLogado, connection);
                agrupamentosOperacao = ListaAgrupamentosPorAtividade(listaOperacoesProgramadasEntity, usuarioLogado);
            }
            return agrupamentosOperacao;
        }

        /// <summary>
        /// Operations with the same Atividade text share one group, and a null Atividade forms its
        /// own group with a null label.
        /// </summary>
        IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorAtividade(IEnumerable<OperacaoProgramadaEntity> listaOperacoesFiltradas, Usuario usuarioLogado)
        {
            IEnumerable<IGrouping<string, OperacaoProgramadaEntity>> queryGrupos = null;
            queryGrupos = listaOperacoesFiltradas.GroupBy(operacao => operacao.Atividade);
            return ListaOperacoesAgrupadas(queryGrupos);
        }

        /// <summary>
        /// Groups every row of the operation table by UsuarioResponsavel, without the session-user
        /// filter the other listings apply.
        /// </summary>
        public IList<AgrupamentoOperacoesProgramadas> ListaAgrupamentosPorUsarioResponsavel()
        {
            IList<AgrupamentoOperacoesProgramadas> agrupamentosOperacao = null;
            using (SQLiteConnection connection = new SQLiteConnection(_pathSQLite))
            {
                var gruposQuery = from operacaoProgramada in connection.Table<OperacaoProgramadaEntity>()
                                  group operacaoProgramada by operacaoProgramada.UsuarioResponsavel;
                agrupamentosOperacao = ListaOperacoesAgrupadas(gruposQuery);
            }
            return agrupamentosOperacao;
        }

        /// <summary>
        /// Turns each group into an AgrupamentoOperacoesProgramadas labelled with the group key and
        /// filled with converted POCOs, in the order the groups are enumerated. An empty input
        /// yields an empty list, unlike the location grouping, which yields null. Any exception
        /// from enumeration or conversion reaches the caller.
        /// </summary>
        IList<AgrupamentoOperacoesProgramadas> ListaOperacoesAgrupadas(IEnumerable<IGrouping<string, OperacaoProgramadaEntity>> queryGrupos)
        {
            try
            {
                var agrupamentosOperacao = new List<AgrupamentoOperacoesProgramadas>();
                foreach (var item in queryGrupos)
                {
                    var key = item.Key;
                    var agrupador = new AgrupamentoOperacoesProgramadas();
                    agrupador.Agrupador = key;
                    foreach (var operacaoProgramadaEntity in item)
                    {
                        OperacaoProgramada operacaoProgramada = _converter.EntityToPOCO(operacaoProgramadaEntity);
                        agrupador.Add(operacaoProgramada);
                    }
                    agrupamentosOperacao.Add(agrupador);
                }
                return agrupamentosOperacao;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the operations the user may see, over every front. A leader sees every operation
        /// whose management unit is linked to the user. Anyone else also needs the operation's
        /// supplier to have a front that lists the user's own employee record as active today. All
        /// tables are first read fully into memory.
        /// </summary>
        public IEnumerable<OperacaoProgramadaEntity> ListaOperacoesProgramadasFiltradas(Usuario usuarioLogado, SQLiteConnection connection)
        {
            IEnumerable<OperacaoProgramadaEntity> queryOperacoes = null;
            // Each table is materialised with ToList, so the returned query joins in-memory lists
            // and reads DateTime.Now each time it is enumerated.
            var operacoesProgramadasEntityList = connection.Table<OperacaoProgramadaEntity>().ToList();
            var usuariosUnidadeGestaoEntityList = connection.Table<UsuarioUnidadeGestaoEntity>().ToList();
            if (!usuarioLogado.IsLider)
            {
                var frenteOperacoesEntityList = connection.Table<FrenteOperacaoEntity>().ToList();
                var funcionariosEntityList = connection.Table<FuncionarioEntity>().ToList();
                var funcionarios = new List<Modelo.POCO.Funcionario>();
                var funcionarioConveter = new FuncionarioConverter();
                // Employees are converted to POCOs so the join and date checks use the converter's
                // DataInicio, DataFim and CodigoFrenteOperacao.
                foreach (var funcionarioEntity in funcionariosEntityList)
                {
                    funcionarios.Add(funcionarioConveter.EntityToPOCO(funcionarioEntity));
                }

                // Because joins multiply rows, an operation matching two of the user's unit links
                // or two fronts of its supplier is returned more than once. The && chain only
                // reads DataInicio.Value after the user and employee codes match, so such an
                // employee must have DataInicio set or enumeration throws. Example: today the
                // 10th, DataInicio the 1st and DataFim the 9th excludes the row, while a null
                // DataFim leaves it open-ended.
                queryOperacoes = from operacao in operacoesProgramadasEntityList
                                 join usuarioUnidadeGestao in usuariosUnidadeGestaoEntityList on operacao.CodigoUnidadeGestao equals usuarioUnidadeGestao.CodigoUnidadeGestao
                                 join frenteOperacao in frenteOperacoesEntityList on operacao.CodigoFornecedor equals frenteOperacao.CodigoFornecedor
                                 join funcionario in funcionarios on frenteOperacao.Codigo equals funcionario.CodigoFrenteOperacao
                                 where (usuarioUnidadeGestao.CodigoUsuario == usuarioLogado.Codigo &&
                                         funcionario.Codigo == usuarioLogado.CodigoFuncionario &&
                                         (DateTime.Compare(DateTime.Now.Date, funcionario.DataInicio.Value) >= 0 && //já iniciou
                                                   (!funcionario.DataFim.HasValue || DateTime.Compare(DateTime.Now.Date, funcionario.DataFim.Value) <= 0)))
                                 select operacao;
            }
            else
            {
                // A leader is not checked against employees or fronts, only against the management
                // units linked to the user.
                queryOperacoes = from operacao in operacoesProgramadasEntityList
                                 join usuarioUnidadeGestao in usuariosUnidadeGestaoEntityList on operacao.CodigoUnidadeGestao equals usuarioUnidadeGestao.CodigoUnidadeGestao
                                 where usuarioUnidadeGestao.CodigoUsuario == usuarioLogado.Codigo
                                 select operacao;
            }
            return queryOperacoes;
        }

        /// <summary>
        /// Same rules as the overload without a front code, but the operation's supplier must also
        /// own the front whose Codigo equals cdFrenteOperacao, for leaders and other users alike.
        /// The front table is loaded before the branch because both branches join on it.
        /// </summary>
        public IEnumerable<OperacaoProgramadaEntity> ListaOperacoesProgramadasFiltradas(Usuario usuarioLogado, SQLiteConnection connection, int cdFrenteOperacao)
        {
            IEnumerable<OperacaoProgramadaEntity> queryOperacoes = null;
            var operacoesProgramadasEntityList = connection.Table<OperacaoProgramadaEntity>().ToList();
            var usuariosUnidadeGestaoEntityList = connection.Table<UsuarioUnidadeGestaoEntity>().ToList();
            var frenteOperacoesEntityList = connection.Table<FrenteOperacaoEntity>().ToList();
            if (!usuarioLogado.IsLider)
            {
                var funcionariosEntityList = connection.Table<FuncionarioEntity>().ToList();
                var funcionarios = new List<Modelo.POCO.Funcionario>();
                var funcionarioConveter = new FuncionarioConverter();
                foreach (var funcionarioEntity in funcionariosEntityList)
                {
                    funcionarios.Add(funcionarioConveter.EntityToPOCO(funcionarioEntity));
                }

                // The front condition is inside the same where clause, so for an employee it also
                // requires that the front they are assigned to is the requested one.
                queryOperacoes = from operacao in operacoesProgramadasEntityList
                                 join usuarioUnidadeGestao in usuariosUnidadeGestaoEntityList on operacao.CodigoUnidadeGestao equals usuarioUnidadeGestao.CodigoUnidadeGestao
                                 join frenteOperacao in frenteOperacoesEntityList on operacao.CodigoFornecedor equals frenteOperacao.CodigoFornecedor
                                 join funcionario in funcionarios on frenteOperacao.Codigo equals funcionario.CodigoFrenteOperacao
                                 where (usuarioUnidadeGestao.CodigoUsuario == usuarioLogado.Codigo &&
                                            funcionario.Codigo == usuarioLogado.CodigoFuncionario &&
                                     ((DateTime.Compare(DateTime.Now.Date, funcionario.DataInicio.Value) >= 0 && //já iniciou
                                       (!funcionario.DataFim.HasValue || DateTime.Compare(DateTime.Now.Date, funcionario.DataFim.Value) <= 0)) &&
                                      frenteOperacao.Codigo == cdFrenteOperacao)) //determinada frente
                                 select operacao;
            }
            else
            {
                // For a leader, an operation passes if its management unit is linked to the user
                // and its supplier has the requested front. A supplier with several fronts still
                // yields only one row here, because the front code is fixed.
                queryOperacoes = from operacao in operacoesProgramadasEntityList
                                 join usuarioUnidadeGestao in usuariosUnidadeGestaoEntityList on operacao.CodigoUnidadeGestao equals usuarioUnidadeGestao.CodigoUnidadeGestao
                                 join frenteOperacao in frenteOperacoesEntityList on operacao.CodigoFornecedor equals frenteOperacao.CodigoFornecedor
                                 where usuarioUnidadeGestao.CodigoUsuario == usuarioLogado.Codigo &&
                                     frenteOperacao.Codigo == cdFrenteOperacao
                                 select operacao;
            }
            return queryOperacoes;
        }
    }
}
