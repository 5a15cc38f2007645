/*
 * Turns a query context into one or more SQL SELECT statements, then returns the SQL text, runs it
 * to fill collections, or hands request descriptions to the marker resolver. _createQueryInfos
 * does the shared work: it settles which properties and index to use, splits the where expression
 * into an SQL part and an in-memory remainder, decides whether sorting and paging must happen
 * after the fetch, then picks the basic, join or extra-factory builder. Abstract factories expand
 * to their concrete subclasses, and filter values are sent in batches, so one query can yield
 * several statements whose results are merged. QueryDatabase then applies, in memory, the
 * filtering, distinct, sorting and paging that SQL did not do. State moves in a QueryInfos object;
 * the builders change the working context's main factory, where clause and order by while they
 * run, and restore them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using P=Valdera.Kernel.Meta.VallaraProperty;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta.Marker;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Sql
{
		/// <summary>
		///A query builder.
		/// </summary>
		/// <remarks>This class is <c>internal</c> because it is meaningless to use it outside the kernel.</remarks>
		internal sealed class PrinoraSqlBuilder
		{
				/// <summary>
				/// Fixed predicates that _outOfBoundTest and _nullTest return when a comparison's
				/// result is known before the query runs, so the generated OR/AND structure keeps
				/// its shape.
				/// </summary>
				private const string FalsePredicate = "1 = 0";
				private const string TruePredicate = "1 = 1";

				/// <summary>
				/// Operator codes expected in the ops arrays of the position predicate.
				/// _outOfBoundTest, _nullTest and _getOpString throw a VallaraException for any
				/// other value.
				/// </summary>
				private const int OpEqual = 1;
				private const int OpLess = 3;
				private const int OpLessOrEqual = 4;
				private const int OpGreater = 5;
				private const int OpGreaterOrEqual = 6;

				/// <summary>
				/// Maximum number of filter index values put into one statement. For example, 25
				/// values give three statements holding 10, 10 and 5 values, each built by one call
				/// of _getIndexValuesSqlCondition.
				/// </summary>
				private static int IndexValuesGroupSize = 10;

				/// <summary>
				/// Per-call state shared by every builder step. Created by _createQueryInfos and
				/// disposed by the caller's using block, which disposes the working query context.
				/// </summary>
				private sealed class QueryInfos : IDisposable
				{
						/// <summary>
						/// Set when the query joins other tables. _combineCollections then uses
						/// AddIfNewFromCollection, so a main row that the join returns more than
						/// once is added a single time.
						/// </summary>
						internal bool AddIfNewCollection;
						/// <summary>
						/// Whole where expression, including the index-value conditions, as left by
						/// _createFiltersObject.
						/// </summary>
						internal VallaraExpression GlobalShuchThatExpression;
						/// <summary>
						/// Part of the where expression that could not be turned into SQL.
						/// QueryDatabase applies it to the fetched collection. When it is set, SQL
						/// text cannot be returned and markers are not used.
						/// </summary>
						internal VallaraExpression AfterShuchThatExpression;
						/// <summary>
						/// Working query context, built from the caller's context with the Database
						/// target. Builders change it freely, and Dispose disposes its Context.
						/// </summary>
						internal PrinoraQueryContext Query;
						/// <summary>
						/// Set when the order-by cannot be expressed in SQL. The statement is then
						/// ordered by the index, and QueryDatabase re-sorts the collection with the
						/// caller's OrderByExpression.
						/// </summary>
						internal bool SortAfter;
						/// <summary>
						/// Set by _resetPaging. SQL then fetches every row, and QueryDatabase cuts
						/// the page out of the combined collection.
						/// </summary>
						internal bool PagingAfter;
						internal VallaraExpression[] SortExpressions;
						/// <summary>
						/// Bit i set means expression i sorts descending. -1 sets every bit, so
						/// every expression sorts descending.
						/// </summary>
						internal int SortBits;
						/// <summary>
						/// True when the request must go to the database as SQL: a raw where
						/// clause, SQL text requested, extra factories, or the Database target.
						/// </summary>
						internal bool DirectSqlQuery;
						/// <summary>
						/// Set by _initMarkers when results are fetched through
						/// PrinoraSqlMarkerResolver from SqlRequestInfos, instead of by filling
						/// collections directly.
						/// </summary>
						internal bool ReturnMarkers;
						internal VallaraProperty[] PropertiesForMarkers;
						internal VallaraCollection Collection;
						/// <summary>
						/// Parallel lists. Entry i is one generated statement and the concrete
						/// factory it selects. Both are non-null only when SQL text was requested.
						/// </summary>
						internal List<string> SqlQueryStrings;
						internal List<VallaraBaseObject.Factory> SqlQueryFactories;
						internal VallaraCache Cache;
						/// <summary>
						/// True when the raw SQL where clause contains "SELECT ",
						/// case-insensitively. Marker loading is then disabled.
						/// </summary>
						internal bool ContainsSubQuery;
						internal bool ContainsJoin;
						/// <summary>
						/// True when the caller asked to start past the first row and the page can
						/// still be done in SQL. _resetPaging clears it.
						/// </summary>
						internal bool ContainsPaging;
						/// <summary>
						/// True when only some properties are fetched. Such queries get no
						/// query-cache key, and their objects are not interned into the class map.
						/// </summary>
						internal bool QueryPartialProperties;

						/// <summary>
						/// Derived from the lists, so the constructor flag is the only thing that
						/// decides the mode.
						/// </summary>
						internal bool ReturnSqlQuery
						{
								get
								{
										return (SqlQueryStrings != null);
								}
						}


						internal QueryInfos(bool returnSqlQuery)
						{
								if (returnSqlQuery)
								{
										SqlQueryStrings = new List<string>();
										SqlQueryFactories = new List<VallaraBaseObject.Factory>();
								}
						}
	
						/// <summary>
						/// Disposes the working context that _createQueryInfos stored in Query.
						/// Nothing happens if creation failed before Query was set.
						/// </summary>
						public void Dispose()
						{
								if (Query != null)
								{
										Query.Context.Dispose();
								}
						}
				}

				#region Core QueryInfos

				/// <summary>
				/// Describes one SQL request, with its factory, FROM, WHERE, ORDER BY and alias of
				/// the main table. Marker mode gathers these instead of running the statements
				/// itself.
				/// </summary>
				internal sealed class SqlRequestInfos
				{
						internal readonly VallaraBaseObject.Factory Factory;
						internal readonly string SqlTableAlias;
						internal readonly string SqlFromClause;
						internal readonly string SqlWhereClause;
						internal readonly string SqlOrderByClause;
						internal readonly VallaraProperty[] Properties;
						internal readonly int QueryLimit;

						internal SqlRequestInfos(VallaraBaseObject.Factory f, string from, string where, string orderby, string alias)
						{
								Factory = f;
								SqlFromClause = from;
								SqlWhereClause = where;
								SqlOrderByClause = orderby;
								SqlTableAlias = alias;
						}
				}

				#endregion

				#region Core Query Filters

				#region class Filters

				/// <summary>
				/// Result of splitting the query's where expression. The translatable part goes
				/// into the SQL WHERE, and the rest is checked in memory.
				/// </summary>
				private sealed class Filters
				{
						//expression pour la sélection de Sql
						internal VallaraExpression SqlWhere; //expression possible en Sql
						internal VallaraExpression SuchThat; //expression restante, sortant du Sql (&gt; = is null etc.)
						internal VallaraExpression OrignalExpression; //expression totale à l'origine de la requête
						/// <summary>
						/// True when the parsed tree held PrinoraWhereExpression nodes.
						/// </summary>
						internal bool ContainsWhereExpression;
						/// <summary>
						/// Relationship paths found in the where expression. Each becomes one or
						/// more LEFT JOINs.
						/// </summary>
						internal VallaraCompositionExpression[] CompositionExpressions;

						/// <summary>
						/// A null or empty predicate string leaves OrignalExpression null, which
						/// _buildFilters treats as "no filter".
						/// </summary>
						internal Filters(VallaraBaseObject.Factory mainFactory, string strExpression)
						{
								if (!string.IsNullOrEmpty(strExpression))
										OrignalExpression = mainFactory.ParsePredicate(strExpression);
						}

						internal Filters(PrinoraQueryContext query)
						{
								OrignalExpression = query.WhereTreeExpression;
						}
				}

				#endregion

				#endregion

				#region Core Query Joined QueryInfos

				/// <summary>
				/// Ordered list of join edges with no duplicate Key. Position i later gets table
				/// alias T(i+1), and _resolveJoinAbstract treats the list as digits of a counter.
				/// </summary>
				private sealed class SqlJoinInfosCollection : IEnumerable<SqlJoinInfos>
				{
						private List<SqlJoinInfos> _infos;
	
						internal SqlJoinInfosCollection()
						{
								this._infos = new List<SqlJoinInfos>();
						}

						internal SqlJoinInfos this[int i]
						{
								get
								{
										return _infos[i];
								}
						}

						internal int Count
						{
								get
								{
										return _infos.Count;
								}
						}

						internal void Clear()
						{
								_infos.Clear();
						}
	
						/// <summary>
						/// Linear scan on Key. Returns false and keeps the first entry when a
						/// path's join was already added, so shared path prefixes are joined once.
						/// </summary>
						internal bool AddIfNoExist(SqlJoinInfos info)
						{
								for (int i = 0; i < _infos.Count; ++i)
								{
										if (_infos[i].Key == info.Key)
												return false;
								}
								_infos.Add(info);
								return true;
						}


						#region IEnumerable<SqlJoinInfos> Membres

						public IEnumerator<SqlJoinInfos> GetEnumerator()
						{
								return _infos.GetEnumerator();
						}

						#endregion

						#region IEnumerable Membres

						System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
						{
								return _infos.GetEnumerator();
						}

						#endregion
				}

				/// <summary>
				/// One join edge, from FactorySource through LinkProperty to FactoryTarget. It also
				/// holds a cursor over the concrete classes that can stand in for the target.
				/// </summary>
				private sealed class SqlJoinInfos
				{
						internal readonly VallaraProperty LinkProperty;
						internal readonly VallaraBaseObject.Factory FactorySource, FactoryTarget;
						internal readonly string Key;

						private int _pos;
						private VallaraClass[] _fcArray;

						/// <summary>
						/// Concrete class at the cursor. The cursor starts at 0, so a new or Reset
						/// edge points at the first concrete class.
						/// </summary>
						internal VallaraBaseObject.Factory Current
						{
								get
								{
										return (VallaraBaseObject.Factory)_fcArray[_pos];
								}
						}

						/// <summary>
						/// Edge with no source and no link property, used for extra factories. Its
						/// key is "/" + name + "/".
						/// </summary>
						internal SqlJoinInfos(VallaraBaseObject.Factory src)
								: this(null, null, src)
						{
						}
	
						internal SqlJoinInfos(VallaraProperty prop, VallaraBaseObject.Factory src, VallaraBaseObject.Factory dest)
						{
								LinkProperty = prop;
								FactorySource = src;
								FactoryTarget = dest;
								// Key example: source "Order", target "Customer", property
								// "Client" gives "Order/Customer/Client". Two paths using the same
								// link from the same source therefore share a key.
								Key = (src == null ? "" : src.Name) + "/" + dest.Name + "/" + (prop == null ? "" : prop.Name);
								// A concrete target gives one choice. An abstract target is
								// replaced by every non-abstract subclass, each of which has its
								// own table.
								if (!FactoryTarget.IsAbstract)
								{
										_fcArray = new VallaraClass[] { FactoryTarget };
								}
								else
								{
										VallaraArrayList tmp = new VallaraArrayList();
										VallaraClass[] subs = FactoryTarget.GetAllSubclasses();
										foreach (VallaraClass c in subs)
										{
												if (!c.IsAbstract)
														tmp.Add(c);
										}
										_fcArray = (VallaraClass[])tmp.ToArray(typeof(VallaraClass));
								}
						}

						/// <summary>
						/// Puts the cursor back on the first concrete class. _resolveJoinAbstract
						/// calls this on later edges each time an earlier edge moves.
						/// </summary>
						internal void Reset()
						{
								_pos = 0;
						}

						/// <summary>
						/// Moves the cursor forward only when another class exists. At the last
						/// class it returns false and stays put, so a carry in _resolveJoinAbstract
						/// happens.
						/// </summary>
						internal bool MoveNext()
						{
								if (_pos + 1 < _fcArray.Length)
								{
										_pos++;
										return true;
								}
								return false;
						}
				}

				#endregion

				#region QUERY WITH DB

				/// <summary>
				/// Builds the statements without running them. This throws when part of the where
				/// expression, the sort or a distinct-on cannot be written in SQL.
				/// </summary>
				public static string[] GetSqlQueryStrings(PrinoraQueryContext query)
				{
						return GetSqlQueryStrings(query, null);
				}

				/// <summary>
				/// propertiesToQuery may be a VallaraProperty[], a string[] of property names, or a
				/// VallaraExpression[]. _createQueryInfos resolves each of these forms.
				/// </summary>
				public static string[] GetSqlQueryStrings(PrinoraQueryContext query, object propertiesToQuery)
				{
						using (QueryInfos infos = _createQueryInfos(query, propertiesToQuery, true))
						{
								return infos.SqlQueryStrings.ToArray();
						}
				}

				/// <summary>
				/// Counts rows across every generated statement and sums them. Only primary-key
				/// columns are requested.
				/// </summary>
				internal static int SelectCount(PrinoraQueryContext query)
				{
						PrinoraSqlConnectionInfo cnxInfo = query.ConnectionInfo;
						PrinoraSqlDialect dialect = cnxInfo.Dialect;
						string countString = dialect.CountString;
						int count = 0;
						using (VallaraSqlConnection cnx = cnxInfo.AllocDbConnection())
						{
								using (QueryInfos infos = _createQueryInfos(query, query.MainFactory.PrimaryKey.Properties, true))
								{
										for (int i = 0; i < infos.SqlQueryStrings.Count; i++)
										{
												string sql;
												// When the dialect has no count expression, each
												// statement runs without its ORDER BY and the rows
												// are counted one by one.
												if (countString == null)
												{
														sql = infos.SqlQueryStrings[i];
														// The first " ORDER BY", searched without regard to
														// case, ends the statement. Ordering does not change
														// a count.
														int pos = sql.IndexOf(" ORDER BY", StringComparison.CurrentCultureIgnoreCase);
														if (pos != -1)
																sql = sql.Substring(0, pos);
														using (VallaraSqlResultSet rs = cnx.ExecuteQuery(sql))
														{
																while (rs.MoveNext())
																		count++;
														}
												}
												else
												{
														// Otherwise the select list is replaced. For
														// example, with countString "COUNT(*)", "SELECT A,B
														// FROM T WHERE X=1 ORDER BY A" becomes "SELECT
														// COUNT(*) FROM T WHERE X=1", and the single integer
														// it returns is added to the total.
														int pos = infos.SqlQueryStrings[i].IndexOf(" FROM ", StringComparison.CurrentCultureIgnoreCase);
														sql = infos.SqlQueryStrings[i].Substring(pos);
														pos = sql.IndexOf(" ORDER BY", StringComparison.CurrentCultureIgnoreCase);
														if (pos != -1)
																sql = sql.Substring(0, pos);
														sql = "SELECT " + countString + sql;
														using (VallaraSqlResultSet rs = cnx.ExecuteQuery(sql))
														{
																rs.MoveNext();
																count += rs.GetInt(0);
														}
												}
										}
								}
						}
						return count;
				}

				/// <summary>
				/// Fetches by index position. Equal uses the values as the index key. Any other
				/// position becomes a raw SQL comparison predicate on the index columns.
				/// </summary>
				internal static VallaraCollection QueryDatabase(VallaraCache cache, bool patchCollection, VallaraIndex index, VallaraBaseObject.PositionEnum position, object[] values, int maxCount)
				{
						using (PrinoraContext ctx = PrinoraContext.FromMainManager(cache.MainManager))
						{
								PrinoraQueryContext query = ctx.QueryContext
								.SetMainFactory(index.DeclaringClass)
								.SetQueryTarget(PrinoraQueryContext.QueryTargetEnum.Database)
								.SetPatchCollection(patchCollection)
								.SetIndexToQuery(index);

								if (position == VallaraBaseObject.PositionEnum.Equal)
								{
										query.SetValuesForIndex(values);
								}
								else
								{
										// A shorter key is padded with nulls up to the index
										// width. For example, an index (A,B,C) with values [5]
										// becomes [5,null,null].
										if (values.Length < index.Properties.Length)
										{
												object[] newVals = new object[index.Properties.Length];
												Array.Copy(values, 0, newVals, 0, values.Length);
												values = newVals;
										}
										query.SetSqlWhereClause(VallaraIndex.GetSqlPositionPredicate(cache, index.Properties, cache.ConnectionInfo.Dialect, values, position.Operator));
								}
	
								// Zero or a negative number leaves the result count unlimited.
								if (maxCount > 0)
										query.SetMaxResultCount(maxCount);
	
								return QueryDatabase(query);
						}
				}

				/// <summary>
				/// Runs the statements, then finishes in memory in this order: transaction
				/// patching, freeze, remaining filter, distinct-on, sort, then paging or
				/// truncation.
				/// </summary>
				internal static VallaraCollection QueryDatabase(PrinoraQueryContext query)
				{
						using (QueryInfos infos = _createQueryInfos(query, null, false))
						{
								VallaraCollection collection = infos.Collection;

								// Inside a transaction scope, the database result may be patched
								// with the scope's pending changes. A read-only collection is
								// shallow-copied first so that it can be changed.
								if (infos.Query.PatchCollection)
								{
										VallaraTransactionScope transaction = infos.Query.Context.Scope;
										if (transaction != null)
										{
												if (collection.IsReadOnly)
												{
														collection = collection.ShallowCopy();
												}
                                                VallaraCollection patchedCollection = ((VallaraCacheMappingContext)transaction.Builder.MappingContext).PatchCollectionIfNeeded(infos.Query.Context, collection);
												if (patchedCollection != collection)
												{
														// A patched collection can hold objects that the SQL
														// filter never checked, so the whole where tree is
														// applied again. That also covers the remainder,
														// which is cleared so it is not applied twice.
														if (infos.Query.WhereTreeExpression != null)
														{
																patchedCollection = patchedCollection.SuchThat(query.Context, infos.Query.WhereTreeExpression, infos.Query.MaxResultCount);
																infos.AfterShuchThatExpression = null;
														}

														collection = patchedCollection;
												}
										}
								}

								// Every later step returns new collections from a frozen one.
								if (!collection.IsReadOnly)
										collection = collection.Freeze();

								if (infos.AfterShuchThatExpression != null)
								{
										collection = collection.SuchThat(query.Context, infos.AfterShuchThatExpression, infos.Query.MaxResultCount);
								}
								if (!string.IsNullOrEmpty(infos.Query.DistinctOnExpression))
								{
										collection = collection.DistinctOn(query.DistinctOnExpression);
								}
								if (infos.SortAfter)
								{
										collection = (VallaraCollection)collection.SortedBy(infos.Query.OrderByExpression);
								}
								if (infos.PagingAfter)
								{
										// These paging values come from the caller's query.
										// infos.Query's values may have been cleared by
										// _resetPaging so that SQL fetched everything.
										int max = query.MaxResultCount;
										int start = query.StartResultPos;
										int pos = start < 0 ? 0 : start;

										// Shrinks the page when it runs past the end. With 25
										// items, start 20 and max 10, max becomes 5 and
										// ExtractRange(20,5) returns the last five.
										// PagingTotalCount keeps 25.
										if (max != -1 && collection.Count < pos + max)
										{
												max = collection.Count - pos;
										}
										// Max is negative when there is no limit (-1) or the start
										// lies past the end. With no limit and start 5 of 25,
										// items 5 to 24 are kept.
										if (max < 0)
										{
												if (start > 0 && start < collection.Count)
												{
														int count = collection.Count;
														collection = collection.ExtractRange(start, collection.Count - start);
														if (query.ComputePagingTotalCount)
																collection.PagingTotalCount = count;
												}
										}
										else if (collection.Count >= pos + max)
										{
												int count = collection.Count;
												collection = collection.ExtractRange(pos, max);
												if (query.ComputePagingTotalCount)
														collection.PagingTotalCount = count;
										}
								}
								else
								{
										// Several statements (subclasses or value batches) are
										// each limited separately, so their combined result can go
										// over the limit. It is cut back here.
										if (query.MaxResultCount != -1 && collection.Count > query.MaxResultCount)
										{
												collection = collection.ExtractRange(0, query.MaxResultCount);
										}
								}
								return collection;
						}
				}

				#endregion

				#region queryInfos creation & adaptation

				/// <summary>
				/// Central setup for every public entry point. It checks the inputs, fills in
				/// defaults, splits the filters, decides sort, paging and markers, and then runs
				/// one of the three builders, which fills either SqlQueryStrings or Collection.
				/// </summary>
				private static QueryInfos _createQueryInfos(PrinoraQueryContext query, object propertiesToQuery, bool returnSqlQuery)
				{
						// A main manager, which provides the cache and connections, is needed only
						// when the statements will be run.
						if (query.MainManager == null && !returnSqlQuery)
								throw new VallaraException("The MainManager property must be set in PrinoraQueryContext");

						QueryInfos infos = new QueryInfos(returnSqlQuery);
						PrinoraSqlConnectionInfo cnxInfo = query.ConnectionInfo;
						PrinoraSqlDialect dialect = cnxInfo.Dialect;
						if (cnxInfo == null)
								throw new VallaraException("PrinoraQueryContext must specify a ConnectionInfo");

						if (query.MainManager != null)
								infos.Cache = query.MainManager.Cache;

						// The working context always targets the database. Patching is turned off
						// when the caller also targeted the database directly.
						infos.Query = PrinoraContext.FromSourceContext(query.Context)
						.QueryContext.SetQueryTarget(PrinoraQueryContext.QueryTargetEnum.Database);
						if (query.QueryTarget == PrinoraQueryContext.QueryTargetEnum.Database)
								infos.Query.SetPatchCollection(false);

						List<VallaraCompositionExpression> compExprs = new List<VallaraCompositionExpression>();
						if (propertiesToQuery != null)
						{
								// Each accepted form becomes an array of properties. Unknown names
								// throw. Other object types leave PropertiesToQuery as it was.
								if (propertiesToQuery is VallaraProperty[])
								{
										infos.Query.SetPropertiesToQuery((VallaraProperty[])propertiesToQuery);
								}
								else if (propertiesToQuery is string[])
								{
										string[] names = (string[])propertiesToQuery;
										VallaraProperty[] props = new VallaraProperty[names.Length];
										for (int i = 0; i < names.Length; ++i)
										{
												VallaraProperty p = infos.Query.MainFactory.GetPropertyByName(names[i]);
												if (p == null)
														throw new VallaraException("Property name '" + names[i] + "' unknown in factory '" + infos.Query.MainFactory.Name + "'");
												props[i] = p;
										}
										infos.Query.SetPropertiesToQuery(props);
								}
								else if (propertiesToQuery is VallaraExpression[])
								{
										VallaraExpression[] array = (VallaraExpression[])propertiesToQuery;
										VallaraProperty[] props = new VallaraProperty[array.Length];
										for (int i = 0; i < props.Length; ++i)
										{
												if (array[i] is VallaraPropertyExpression)
												{
														props[i] = ((VallaraPropertyExpression)array[i]).Property;
												}
												else if (array[i] is VallaraCompositionExpression)
												{
														// A composition such as a path to a related object's
														// property asks for the property at the end of the
														// path and adds the path to the joins. Other
														// expression kinds leave a null entry.
														compExprs.Add((VallaraCompositionExpression)array[i]);
														props[i] = ((VallaraPropertyExpression)((VallaraCompositionExpression)array[i]).Expression2).Property;
												}
										}
										infos.Query.SetPropertiesToQuery(props);
								}
						}
						infos.QueryPartialProperties = (infos.Query.PropertiesToQuery != null);

						// Defaults: the primary key as index, no index values, the main manager as
						// root. A non-unique index is replaced by its MakeUnique() result.
						if (infos.Query.IndexToQuery == null)
								infos.Query.SetIndexToQuery(infos.Query.MainFactory.PrimaryKey);

						if (infos.Query.ValuesForIndex == null)
								infos.Query.SetValuesForIndex(new object[0]);

						if (infos.Query.RootInstance == null)
								infos.Query.SetRootInstance(infos.Query.MainManager);

						if (!infos.Query.IndexToQuery.IsUnique)
								infos.Query.SetIndexToQuery(infos.Query.IndexToQuery.MakeUnique());

						// Filters are split before the checks below, because those checks depend
						// on whether a remainder exists.
						Filters filters = _createFiltersObject(infos, cnxInfo);

						if (infos.AfterShuchThatExpression != null && infos.ReturnSqlQuery)
								throw new VallaraException("The Where expression is not fully SQL translatable");

						// Read after _createFiltersObject, because _buildFilters gives
						// SetExtraFactories the factories named by table-alias expressions.
						bool requireJoin = (infos.Query.ExtraFactories != null && infos.Query.ExtraFactories.Length > 0);
						infos.DirectSqlQuery = !string.IsNullOrEmpty(infos.Query.SqlWhereClause) || returnSqlQuery || requireJoin || query.QueryTarget == PrinoraQueryContext.QueryTargetEnum.Database;
						infos.ContainsPaging = query.StartResultPos > 0;
						if (infos.Cache == null)
								infos.Query.SetUseQueryCache(false);

						_processRequirements(infos);

						_computeSortExpressions(infos, compExprs);

						if (filters.CompositionExpressions != null)
						{
								compExprs.AddRange(filters.CompositionExpressions);
						}

						// A join can repeat main rows, so paging in SQL would count repeated rows.
						// Paging moves to memory, and the merge removes duplicates.
						infos.ContainsJoin = compExprs.Count > 0 || requireJoin;
						if (infos.ContainsJoin)
						{
								if (infos.ContainsPaging)
								{
										_resetPaging(infos);
								}
								infos.AddIfNewCollection = true;
						}

						// A raw where clause and extra factories use their own FROM and alias
						// scheme, which cannot be mixed with the T0/T1 LEFT JOIN scheme.
						if (compExprs.Count > 0 && (!string.IsNullOrEmpty(infos.Query.SqlWhereClause) || requireJoin))
						{
								throw new VallaraException("Can't use SqlWhereClause or extra-factories with join expression");
						}

						if (!string.IsNullOrEmpty(infos.Query.SqlWhereClause))
						{
								infos.ContainsSubQuery = infos.Query.SqlWhereClause.ToUpper().IndexOf("SELECT ") >= 0;
						}

						// Runs after sorting, paging and sub-query are decided, because
						// _initMarkers reads SortAfter, SortExpressions and ContainsSubQuery.
						_initMarkers(infos);

						if (requireJoin)
						{
								_processQueryWithExtraFactories(infos, filters);
						}
						else if (compExprs.Count > 0)
						{
								_processQueryWithJoins(infos, filters, compExprs);
						}
						else
						{
								_processQueryBasic(infos, filters);
						}

						return infos;
				}

				/// <summary>
				/// Clears SQL paging (-1 means none) so that every row is fetched, and marks the
				/// page to be cut in QueryDatabase.
				/// </summary>
				private static void _resetPaging(QueryInfos infos)
				{
						infos.PagingAfter = true;
						infos.ContainsPaging = false;
						infos.Query.SetMaxResultCount(-1);
						infos.Query.SetStartResultPos(-1);
				}

				#endregion

				#region query building

				/// <summary>
				/// Builds one statement per concrete class and per batch of filter values. Each is
				/// turned into marker requests, SQL text, or a fetched collection, depending on the
				/// mode.
				/// </summary>
				private static void _processQueryBasic(QueryInfos infos, Filters filters)
				{
						PrinoraSqlConnectionInfo cnxInfo = infos.Query.ConnectionInfo;
						List<SqlRequestInfos> requestInfos = null;
						PrinoraSqlEvaluator sqlEvaluator = PrinoraSqlEvaluator.Create(infos.Query);
						string markerCacheKey = null;

						// A cached result for the whole query returns at once. A null key means
						// the query cannot be cached.
						if (infos.Query.UseQueryCache)
						{
								markerCacheKey = _getQueryKey(infos.Query, true);
								if (markerCacheKey != null)
								{
										VallaraCollection cachedMarkers = _getCachedCollection(infos.Cache, markerCacheKey);
										if (cachedMarkers != null)
										{
												infos.Collection = cachedMarkers;
												return;
										}
								}
						}

						if (infos.ReturnMarkers)
						{
								requestInfos = new List<SqlRequestInfos>();
						}

						VallaraClass[] classArray;
						// An abstract main factory has no table of its own, so every subclass is
						// queried. Abstract subclasses are skipped in the loop.
						if (!infos.Query.MainFactory.IsAbstract)
								classArray = new VallaraClass[] { infos.Query.MainFactory };
						else
								classArray = infos.Query.MainFactory.GetAllSubclasses();

						string fixedWhereClause = infos.Query.SqlWhereClause;
						VallaraBaseObject.Factory mainFactory = infos.Query.MainFactory;
						VallaraList<VallaraCollection> collectionList = null;
						// Collections are only gathered when the statements are actually run.
						if (!infos.ReturnMarkers && !infos.ReturnSqlQuery)
								collectionList = new VallaraList<VallaraCollection>();

						foreach (VallaraBaseObject.Factory factory in classArray)
						{
								if (factory.IsAbstract)
										continue;

								string sqlOrderByClause = _getSqlOrderBy(infos.SortExpressions, infos.SortBits, sqlEvaluator);
								string sqlFromClause = factory.SqlGetTableName(cnxInfo, true);

								// The working context points at the current subclass while its
								// statements are built. The original main factory is restored
								// after the loop.
								infos.Query.SetMainFactory(factory);
								infos.Query.SetSqlOrderByClause(sqlOrderByClause);

								// _getSqlWhereClause advances posInValues by one batch and sets it
								// to -1 after the last one. A query with no filter values
								// therefore loops once, and 25 values loop three times.
								int posInValues = 0;
								while (posInValues != -1)
								{
										string currentWhereClause = _getSqlWhereClause(infos.Query, factory, fixedWhereClause, filters, ref posInValues, sqlEvaluator);
										infos.Query.SetSqlWhereClause(currentWhereClause);

										if (infos.ReturnMarkers)
										{
												requestInfos.Add(new SqlRequestInfos(factory, sqlFromClause, currentWhereClause, sqlOrderByClause, null));
										}
										else
										{
												if (infos.ReturnSqlQuery)
												{
														string sql = _sqlGetQueryString(infos.Query, sqlFromClause, infos.ContainsSubQuery, null);
														infos.SqlQueryStrings.Add(sql);
														infos.SqlQueryFactories.Add(factory);
												}
												else
												{
														VallaraCollection currentCollection = null;
														String collKey = null;
														// The per-statement key uses the current where
														// clause, so each value batch is cached separately.
														if (infos.Query.UseQueryCache)
														{
																collKey = _getQueryKey(infos.Query, sqlFromClause, false);
																currentCollection = _getCachedCollection(infos.Cache, collKey);
														}
														if (currentCollection == null)
														{
																string sql = _sqlGetQueryString(infos.Query, sqlFromClause, infos.ContainsSubQuery, null);
																VallaraClassMap classMap = infos.Cache.GetClassMap(factory);
																currentCollection = _getCollection(infos, classMap, collKey, sql);
														}
														collectionList.Add(currentCollection);
												}
										}
								}
						}

						infos.Query.SetMainFactory(mainFactory);

						if (!infos.ReturnSqlQuery)
						{
								if (infos.ReturnMarkers)
										_loadMarkers(infos, requestInfos, markerCacheKey);
								else
										infos.Collection = _combineCollections(infos, markerCacheKey, collectionList);
						}
				}

				/// <summary>
				/// A null key gives null, so callers fall through to the database.
				/// </summary>
				private static VallaraCollection _getCachedCollection(VallaraCache cache, string key)
				{
						VallaraCollection collection = null;
						if (key != null)
						{
								collection = cache.QueryCache.Get(key);
						}
						return collection;
				}

				/// <summary>
				/// Like the basic builder, but the FROM is a chain of LEFT JOINs built from
				/// composition paths. The join edges are built once from the declared main factory
				/// for the cache key, then again for each concrete subclass, since the edges start
				/// from the class being queried.
				/// </summary>
				private static void _processQueryWithJoins(QueryInfos infos, Filters filters, List<VallaraCompositionExpression> compExprs)
				{
						List<SqlRequestInfos> requestInfos = null;
						SqlJoinInfosCollection joinInfos = new SqlJoinInfosCollection();
						_fillJoinInfos(infos.Query.MainFactory, compExprs, joinInfos);
						string markerCacheKey = null;
						VallaraCollection cachedMarkers;

						if (infos.Query.UseQueryCache)
						{
								markerCacheKey = _getQueryKey(infos.Query, joinInfos, true);
								if (markerCacheKey != null)
								{
										cachedMarkers = _getCachedCollection(infos.Cache, markerCacheKey);
										if (cachedMarkers != null)
										{
												infos.Collection = cachedMarkers;
												return;
										}
								}
						}

						if (infos.ReturnMarkers)
						{
								requestInfos = new List<SqlRequestInfos>();
						}

						VallaraBaseObject.Factory mainFactory = infos.Query.MainFactory;
						VallaraClass[] mainFactoryList;
						if (!infos.Query.MainFactory.IsAbstract)
								mainFactoryList = new VallaraClass[] { infos.Query.MainFactory };
						else
								mainFactoryList = infos.Query.MainFactory.GetAllSubclasses();
						// Rejects factories split over several tables or using cache parameters,
						// which this join form does not support.
						_checkFactories(mainFactoryList);

						VallaraList<VallaraCollection> collectionList = null;
						if (!infos.ReturnMarkers && !infos.ReturnSqlQuery)
								collectionList = new VallaraList<VallaraCollection>();

						foreach (VallaraBaseObject.Factory factory in mainFactoryList)
						{
								if (factory.IsAbstract)
										continue;

								infos.Query.SetMainFactory(factory);
								_fillJoinInfos(factory, compExprs, joinInfos);

								_buildSqlQueriesWithJoinInfos(infos, filters, joinInfos, requestInfos, collectionList);
						}

						infos.Query.SetMainFactory(mainFactory);

						if (!infos.ReturnSqlQuery)
						{
								if (infos.ReturnMarkers)
										_loadMarkers(infos, requestInfos, markerCacheKey);
								else
										infos.Collection = _combineCollections(infos, markerCacheKey, collectionList);
						}
				}

				/// <summary>
				/// Cross-joins the main factory with the extra factories in a comma-separated FROM.
				/// The do/while visits every combination of concrete classes, and each combination
				/// gets its own aliases and statements.
				/// </summary>
				private static void _processQueryWithExtraFactories(QueryInfos infos, Filters filters)
				{
						PrinoraSqlConnectionInfo cnxInfo = infos.Query.ConnectionInfo;
						List<SqlRequestInfos> requestInfos = null;
						_checkFactories(infos.Query.ExtraFactories);
						string markerCacheKey = null;
						VallaraCollection cachedMarkers;

						if (infos.Query.UseQueryCache)
						{
								markerCacheKey = _getQueryKey(infos.Query, true);
								if (markerCacheKey != null)
								{
										cachedMarkers = _getCachedCollection(infos.Cache, markerCacheKey);
										if (cachedMarkers != null)
										{
												infos.Collection = cachedMarkers;
												return;
										}
								}
						}

						if (infos.ReturnMarkers)
						{
								requestInfos = new List<SqlRequestInfos>();
						}

						SqlJoinInfosCollection joinInfos = new SqlJoinInfosCollection();
						// The main factory is entry 0, so joinInfos[0].Current is the concrete
						// class whose rows are loaded.
						joinInfos.AddIfNoExist(new SqlJoinInfos(infos.Query.MainFactory));
						for (int i = 0; i < infos.Query.ExtraFactories.Length; i++)
						{
								joinInfos.AddIfNoExist(new SqlJoinInfos(infos.Query.ExtraFactories[i]));
						}

						PrinoraSqlEvaluator sqlEvaluator = new PrinoraSqlEvaluator(infos.Query, true);
						string fixedWhereClause = infos.Query.SqlWhereClause;
						VallaraBaseObject.Factory mainFactory = infos.Query.MainFactory;
						VallaraList<VallaraCollection> collectionList = null;
						if (!infos.ReturnMarkers && !infos.ReturnSqlQuery)
								collectionList = new VallaraList<VallaraCollection>();

						do
						{
								VallaraBaseObject.Factory t0Factory = joinInfos[0].Current;
								// Aliases are rebuilt for each combination. They are keyed by the
								// declared factory, so "[Name]" placeholders in the where clause
								// find them, and their values come from the current concrete
								// class.
								sqlEvaluator.Alias.Clear();
								for (int i = 0; i < joinInfos.Count; i++)
								{
										sqlEvaluator.Alias[joinInfos[i].FactoryTarget] = joinInfos[i].Current.GetSqlAlias(cnxInfo);
								}

								string sqlOrderByClause = _getSqlOrderBy(infos.SortExpressions, infos.SortBits, sqlEvaluator);
								string sqlFromClause = null;

								// Builds "TableA aliasA, TableB aliasB" from every entry, main
								// factory first.
								for (int i = 0; i < joinInfos.Count; i++)
								{
										if (i > 0)
												sqlFromClause += ", ";
										sqlFromClause += joinInfos[i].Current.SqlGetTableName(cnxInfo, true);
										sqlFromClause += " " + sqlEvaluator.Alias[joinInfos[i].FactoryTarget];
								}
								infos.Query.SetSqlOrderByClause(sqlOrderByClause);

								infos.Query.SetMainFactory(t0Factory);
								int posInValues = 0;
								while (posInValues != -1)
								{
										// The declared main factory is passed so that its "[Name]"
										// placeholder maps to the alias keyed under it.
										string currentWhereClause = _getSqlWhereClause(infos.Query, mainFactory, fixedWhereClause, filters, ref posInValues, sqlEvaluator);
										infos.Query.SetSqlWhereClause(currentWhereClause);
										if (infos.ReturnMarkers)
										{
												requestInfos.Add(new SqlRequestInfos(t0Factory, sqlFromClause, currentWhereClause, sqlOrderByClause, sqlEvaluator.Alias[mainFactory]));
										}
										else
										{
												string sql;
												if (infos.ReturnSqlQuery)
												{
														sql = _sqlGetQueryString(infos.Query, sqlFromClause, false, sqlEvaluator.Alias[mainFactory]);
														infos.SqlQueryStrings.Add(sql);
														infos.SqlQueryFactories.Add(t0Factory);
												}
												else
												{
														VallaraCollection currentCollection = null;
														String collKey = null;
														if (infos.Query.UseQueryCache)
														{
																collKey = _getQueryKey(infos.Query, joinInfos, false);
																currentCollection = _getCachedCollection(infos.Cache, collKey);
														}
														if (currentCollection == null)
														{
																sql = _sqlGetQueryString(infos.Query, sqlFromClause, false, sqlEvaluator.Alias[mainFactory]);
																VallaraClassMap classMap = infos.Cache.GetClassMap(t0Factory);
																currentCollection = _getCollection(infos, classMap, collKey, sql);
														}
														collectionList.Add(currentCollection);
												}
										}
								}
						}
						while (_resolveJoinAbstract(0, joinInfos));

						infos.Query.SetMainFactory(mainFactory);
						if (!infos.ReturnSqlQuery)
						{
								if (infos.ReturnMarkers)
										_loadMarkers(infos, requestInfos, markerCacheKey);
								else
										infos.Collection = _combineCollections(infos, markerCacheKey, collectionList);
						}
				}

				/// <summary>
				/// Marker loading is used only when every condition holds: the feature is on, the
				/// query uses the primary key, the sort is in SQL, markers are not disabled, there
				/// is no sub-query, no SQL text, no in-memory filter, no distinct-on, the table is
				/// at least QueryMinPageSize rows, and every sort key is a plain property.
				/// </summary>
				private static void _initMarkers(QueryInfos infos)
				{
						if (!PrinoraCacheConfigContainer.UseInternalMarkers)
								return;
						if (infos.Query.IndexToQuery != infos.Query.MainFactory.PrimaryKey)
								return;
						if (infos.SortAfter || infos.Query.DontUseMarkers)
								return;
						if (infos.ContainsSubQuery)
								return;

						if (infos.ReturnSqlQuery
								|| infos.AfterShuchThatExpression != null 
								|| !string.IsNullOrEmpty(infos.Query.DistinctOnExpression))
								return;

						VallaraClassMap classMap = infos.Cache.GetClassMap(infos.Query.MainFactory);
						if (classMap.RowCount < PrinoraCacheConfigContainer.QueryMinPageSize)
								return;

						VallaraProperty[] propertiesForMarkers = new VallaraProperty[infos.SortExpressions.Length];
						int i = 0;
						for (; i < infos.SortExpressions.Length; ++i)
						{
								if (!(infos.SortExpressions[i] is VallaraPropertyExpression))
								{
										break;
								}
								propertiesForMarkers[i] = ((VallaraPropertyExpression)infos.SortExpressions[i]).Property;
						}
						// The loop reaches the end only when every sort expression was a property.
						// Otherwise markers stay off.
						if (i == infos.SortExpressions.Length)
						{
								infos.ReturnMarkers = true;
								infos.PropertiesForMarkers = propertiesForMarkers;
						}
				}

				/// <summary>
				/// Walks into the subclasses of abstract factories and throws on the first factory
				/// mapped to several original tables or having cache parameter properties.
				/// </summary>
				private static void _checkFactories(IEnumerable<VallaraClass> factories)
				{
						foreach (VallaraBaseObject.Factory factory in factories)
						{
								if (factory.IsAbstract)
										_checkFactories(factory.GetAllSubclasses());

								if (factory.OriginalTableNames.Length > 1)
								{
										throw new VallaraException("The request doesn't support factory multi-tables");
								}
								if (factory.CacheParameterProperties.Length > 0)
								{
										throw new VallaraException("The request doesn't support factory with cache parameters");
								}
						}
				}

				/// <summary>
				/// Resolves the gathered requests into a collection through the marker resolver,
				/// and caches it under the whole-query key when there is one.
				/// </summary>
				private static void _loadMarkers(QueryInfos infos, List<SqlRequestInfos> requestInfos, string keyQueryMarkers)
				{
						infos.Collection = PrinoraSqlMarkerResolver.GetMarkers(
								infos.Query, infos.AddIfNewCollection, infos.PropertiesForMarkers, infos.SortExpressions, infos.SortBits, requestInfos);
						if (infos.Query.UseQueryCache && keyQueryMarkers != null)
						{
								infos.Cache.QueryCache.Set(keyQueryMarkers, infos.Collection);
						}
				}

				/// <summary>
				/// Merges the per-statement collections into one. One collection from a concrete
				/// factory is used as it is. From an abstract main factory its items are copied
				/// into a collection of the main factory.
				/// </summary>
				private static VallaraCollection _combineCollections(QueryInfos infos, string key, IList<VallaraCollection> collections)
				{
						VallaraCollection collection = null;
						if (collections.Count == 1)
						{
								if (!infos.Query.MainFactory.IsAbstract)
										collection = collections[0];
								else
								{
										object[] items = new object[collections[0].Count];
										collections[0].CopyTo(items, true);
										collection = infos.Query.MainFactory.NewCollection(items, infos.SortExpressions, infos.SortBits, infos.Query.ValuesForIndex, false);
								}
						}
						else
						{
								// Index info is set without key values while adding, and again
								// with ValuesForIndex once the collection is full. The adds run
								// under a context with a null scope.
								collection = infos.Query.MainFactory.NewCollection();
								collection.SetIndexInfo(infos.Query.IndexToQuery, infos.SortExpressions, infos.SortBits, null);
								using (PrinoraContext ctx = PrinoraContext.FromSourceContext(infos.Query.Context))
								{
										ctx.SetScope(null);
										for (int i = 0; i < collections.Count; i++)
										{
												if (infos.AddIfNewCollection)
														collection.AddIfNewFromCollection(ctx, collections[i].GetRawEnumerable());
												else
														collection.AddEnumeration(ctx, collections[i].GetRawCollectionIterator());
										}
								}
								collection.SetIndexInfo(infos.Query.IndexToQuery, infos.SortExpressions, infos.SortBits, infos.Query.ValuesForIndex);
						}
						// Cached results are frozen before they are stored, so later callers share
						// an unchangeable collection.
						if (infos.Query.UseQueryCache && key != null)
						{
								collection = collection.Freeze();
								infos.Cache.QueryCache.Set(key, collection);
						}
						return collection;
				}

				/// <summary>
				/// Runs one statement into a new collection of a concrete factory, then ties the
				/// objects into the cache, adds index info and may cache the result.
				/// </summary>
				private static VallaraCollection _getCollection(QueryInfos infos, VallaraClassMap classMap, string key, string sqlStr)
				{
						VallaraCore.Assert(!classMap.Factory.IsAbstract);
						VallaraCollection collection = classMap.Factory.NewCollection();
						using (VallaraSqlConnection cnx = infos.Cache.AllocDbConnection())
						{
								cnx.FillCollection(infos.Query, sqlStr, collection);
						}
						// Partially loaded objects are not interned into the class map. Instead,
						// each one has its local key computed under a context with no scope.
						if (infos.QueryPartialProperties)
						{
								using (PrinoraContext ctx = PrinoraContext.FromScope(null))
								{
										foreach (VallaraBaseObject o in collection)
												o.BizlogContext.GetLocalKey(ctx);
								}
						}
						else if (infos.Query.UseInstanceCache)
						{
								// With full objects, interning runs under the class map's lock,
								// which is distributed when the cache asks for it.
								using (PrinoraLocker locker = new PrinoraLocker(classMap.DbSyncRoot, infos.Cache.ShouldSetDistributedLock))
								{
										classMap.Intern(collection);
								}
						}
						collection.SetIndexInfo(infos.Query.IndexToQuery, infos.SortExpressions, infos.SortBits, infos.Query.ValuesForIndex);
						if (infos.Query.UseQueryCache && key != null)
						{
								collection = collection.Freeze();
								infos.Cache.QueryCache.Set(key, collection);
						}
						return collection;
				}

				#endregion

				/// <summary>
				/// Walks the expression tree and collects table-alias nodes, where nodes and
				/// relationship compositions. currCompExp is the path leading to the current node,
				/// so paths inside a where node are prefixed by that where's target.
				/// </summary>
				private static void _parseExpressions(VallaraExpression rootExpression, VallaraCompositionExpression currCompExp, 
						List<PrinoraSqlTableAliasExpression> sqlAliases, List<PrinoraWhereExpression> whereExpressions, List<VallaraCompositionExpression> sqlCompositions)
				{
						if (rootExpression is PrinoraSqlTableAliasExpression)
						{
								sqlAliases.Add((PrinoraSqlTableAliasExpression)rootExpression);
						}
						else if (rootExpression is PrinoraWhereExpression)
						{
								PrinoraWhereExpression whereExp = (PrinoraWhereExpression)rootExpression;
								// A where node becomes a path from its target to the first
								// primary-key property of the target's element class. Inside
								// another path, the outer Expression1 is put in front.
								VallaraBaseObject.Factory srcFactory = (VallaraBaseObject.Factory)((VallaraCollection.Domain)whereExp.Target.Domain).ElementDomain;
								VallaraPropertyExpression expr1 = new VallaraPropertyExpression(srcFactory.PrimaryKey.Properties[0], null);
								if (currCompExp != null)
								{
										VallaraCompositionExpression tmp = new VallaraCompositionExpression(currCompExp.Expression1, whereExp.Target);
										currCompExp = new VallaraCompositionExpression(tmp, expr1);
								}
								else
								{
										currCompExp = new VallaraCompositionExpression(whereExp.Target, expr1);
								}
								sqlCompositions.Add(currCompExp);
								whereExpressions.Add(whereExp);
						}
						else if (rootExpression is VallaraCompositionExpression)
						{
								// A composition is recorded, with the prefix when nested, and its
								// children are not visited, so only the outermost path is kept.
								VallaraCompositionExpression tmpComp = (VallaraCompositionExpression)rootExpression;
								if (currCompExp != null)
								{
										VallaraCompositionExpression myExpr = new VallaraCompositionExpression(currCompExp.Expression1, tmpComp.Expression1);
										sqlCompositions.Add(new VallaraCompositionExpression(myExpr, tmpComp.Expression2));
								}
								else
								{
										sqlCompositions.Add(tmpComp);
								}
								return;
						}

						foreach (VallaraExpression subExpr in rootExpression.GetSubExpressions())
						{
								if (subExpr == null)
										continue;
								_parseExpressions(subExpr, currCompExp, sqlAliases, whereExpressions, sqlCompositions);
						}
				}

				/// <summary>
				/// Order matters here. The expression is split first, then the index-value
				/// conditions are added to the SQL part, and only then are both parts published to
				/// QueryInfos.
				/// </summary>
				private static Filters _createFiltersObject(QueryInfos infos, PrinoraSqlConnectionInfo cnxInfo)
				{
						Filters filters = new Filters(infos.Query);
						_buildFilters(infos.Query, cnxInfo, filters);
						_addIndexValuesInWhereClause(infos, filters);

						infos.GlobalShuchThatExpression = filters.OrignalExpression;
						infos.AfterShuchThatExpression = filters.SuchThat;

						return filters;
				}

				/// <summary>
				/// Splits the top-level AND clauses into those the evaluator can write in SQL and
				/// those it cannot. Because every clause is ANDed, running the first group in SQL
				/// and the rest in memory keeps the same result.
				/// </summary>
				private static void _buildFilters(PrinoraQueryContext queryContext, PrinoraSqlConnectionInfo cnxInfo, Filters filters)
				{
						if (filters.OrignalExpression == null)
								return;

						VallaraExpression originalExpr = filters.OrignalExpression;
						List<PrinoraSqlTableAliasExpression> sqlAliases = new List<PrinoraSqlTableAliasExpression>();
						List<VallaraCompositionExpression> sqlCompositions = new List<VallaraCompositionExpression>();
						List<PrinoraWhereExpression> whereExpressions = new List<PrinoraWhereExpression>();
						List<VallaraBaseObject.Factory> extraFactories = new List<VallaraBaseObject.Factory>();
						_parseExpressions(originalExpr, null, sqlAliases, whereExpressions, sqlCompositions);

						// Only compositions that are relationships are kept for joining.
						for (int i = 0; i < sqlCompositions.Count; )
						{
								if (!sqlCompositions[i].IsRelationship())
								{
										sqlCompositions.RemoveAt(i);
								}
								else
										++i;
						}

						// Every alias factory other than the main factory is listed once as an
						// extra factory.
						foreach (PrinoraSqlTableAliasExpression expr in sqlAliases)
						{
								VallaraBaseObject.Factory f = expr.Factory;
								if (f != queryContext.MainFactory && !extraFactories.Contains(f))
										extraFactories.Add(f);
						}

						queryContext = queryContext.SetExtraFactories(extraFactories.ToArray());

						List<VallaraExpression> expressions = VallaraExpression.SplitIntoAndClauses(originalExpr);
						List<VallaraExpression> unhandledExpressions = new List<VallaraExpression>();
						List<VallaraExpression> sqlValidPredicates = new List<VallaraExpression>();

						PrinoraSqlEvaluator eval = PrinoraSqlEvaluator.Create(queryContext);
						foreach (VallaraExpression expr in expressions)
						{
								string result;
								// A clause counts as SQL-capable when ToSql succeeds. Any
								// exception is logged and the clause is kept for in-memory
								// checking.
								try
								{
										if (expr == null) continue;
										result = expr.ToSql(eval);
										sqlValidPredicates.Add(expr);
								}
								catch (Exception ex)
								{
										VallaraLog.Warning("CannotConvertToSql", VallaraException.GetFullMessage(ex));
										unhandledExpressions.Add(expr);
								}
						}

						VallaraExpression whereExpr;
						if (unhandledExpressions.Count == 0)
						{
								whereExpr = null;
						}
						else if (unhandledExpressions.Count == 1)
						{
								whereExpr = unhandledExpressions[0];
						}
						else
						{
								// Rebuilds a left-leaning AND chain. For example, [a,b,c] becomes
								// ((a AND b) AND c).
								VallaraExpression left = unhandledExpressions[0];
								VallaraExpression combinedAndExpr = null;
								for (int i = 1; i < unhandledExpressions.Count; ++i)
								{
										VallaraExpression right = unhandledExpressions[i];
										combinedAndExpr = new VallaraBinaryExpression(VallaraOperator.AndOperator, left, right);
										left = combinedAndExpr;
								}
								whereExpr = combinedAndExpr;
						}

						VallaraExpression sqlWhereExpr;
						if (sqlValidPredicates.Count == 0)
						{
								sqlWhereExpr = null;
						}
						else if (sqlValidPredicates.Count == 1)
						{
								sqlWhereExpr = sqlValidPredicates[0];
						}
						else
						{
								VallaraExpression left = sqlValidPredicates[0];
								VallaraExpression combinedAndExpr = null;
								for (int i = 1; i < sqlValidPredicates.Count; ++i)
								{
										VallaraExpression right = sqlValidPredicates[i];
										combinedAndExpr = new VallaraBinaryExpression(VallaraOperator.AndOperator, left, right);
										left = combinedAndExpr;
								}
								sqlWhereExpr = combinedAndExpr;
						}

						filters.SqlWhere = sqlWhereExpr;
						filters.SuchThat = whereExpr;
						filters.CompositionExpressions = sqlCompositions.ToArray();
						filters.ContainsWhereExpression = (whereExpressions.Count > 0);
				}

				#region where/order by

				/// <summary>
				/// Gives the same alias to a factory and every ancestor, so a property declared on
				/// a parent class resolves to the child's table alias.
				/// </summary>
				private static void _addAlias(VallaraBaseObject.Factory f, string name, Dictionary<VallaraBaseObject.Factory, string> alias)
				{
						for (; f != null; f = (VallaraBaseObject.Factory)f.ParentClass)
						{
								alias[f] = name;
						}
				}

				/// <summary>
				/// Builds the FROM as the main table T0 followed by a LEFT JOIN for each edge i,
				/// aliased T(i+1), so main rows with no related row are still returned. It loops
				/// over every combination of concrete target classes.
				/// </summary>
				private static void _buildSqlQueriesWithJoinInfos(QueryInfos infos, Filters filters, SqlJoinInfosCollection joinInfos, List<SqlRequestInfos> requestInfos, VallaraList<VallaraCollection> collections)
				{
						VallaraClassMap classMap = null;
						PrinoraSqlConnectionInfo cnxInfo = infos.Query.ConnectionInfo;

						if (infos.Cache != null)
								classMap = infos.Cache.GetClassMap(infos.Query.MainFactory);

						PrinoraSqlEvaluator eval = new PrinoraSqlEvaluator(infos.Query, true);
						string fixedWhereClause = infos.Query.SqlWhereClause;
						_addAlias(infos.Query.MainFactory, "T0", eval.Alias);
						for (int i = 0; i < joinInfos.Count; ++i)
						{
								_addAlias(joinInfos[i].FactoryTarget, "T" + (i + 1), eval.Alias);
						}

						do
						{
								// Maps each declared factory to the concrete class chosen in this
								// combination, so an edge that starts from an earlier edge's
								// target joins from the right table.
								Dictionary<VallaraBaseObject.Factory, VallaraBaseObject.Factory> jointTable = new Dictionary<VallaraBaseObject.Factory, VallaraBaseObject.Factory>();

								VallaraBaseObject.Factory fct = joinInfos[0].FactorySource;
								jointTable[fct] = fct;
								string fromPart = fct.SqlGetTableName(cnxInfo, true);
								fromPart += " " + eval.Alias[fct];
								string tableName = fct.Name;
								for (int i = 0; i < joinInfos.Count; ++i)
								{
										SqlJoinInfos currentInfo = joinInfos[i];
										VallaraBaseObject.Factory nfc = currentInfo.Current;

										jointTable[currentInfo.FactoryTarget] = nfc;
										fct = jointTable[currentInfo.FactorySource];
										tableName = tableName + "," + nfc.Name;
										fromPart += " LEFT JOIN ";
										fromPart += nfc.SqlGetTableName(cnxInfo, true);
										fromPart += " " + eval.Alias[currentInfo.FactoryTarget];
										fromPart += " ON (";
										// For example: "[ORDERS] T0 LEFT JOIN [CLIENTS] T1 ON
										// (T0.CLIENT_ID = T1.ID)".
										fromPart += _getJoinCondition(currentInfo.LinkProperty, fct, eval.Alias[currentInfo.FactorySource], nfc, eval.Alias[currentInfo.FactoryTarget]);
										fromPart += ")";
								}

								string sqlOrderByClause = _getSqlOrderBy(infos.SortExpressions, infos.SortBits, eval);
								infos.Query.SetSqlOrderByClause(sqlOrderByClause);

								int indValPos = 0;
								while (indValPos != -1)
								{
										string currentWhereClause = _getSqlWhereClause(infos.Query, infos.Query.MainFactory, fixedWhereClause, filters, ref indValPos, eval);
										infos.Query.SetSqlWhereClause(currentWhereClause);

										if (infos.ReturnMarkers)
										{
												requestInfos.Add(new SqlRequestInfos(infos.Query.MainFactory, fromPart, currentWhereClause, sqlOrderByClause, "T0"));
										}
										else
										{
												string query;
												if (infos.ReturnSqlQuery)
												{
														query = _sqlGetQueryString(infos.Query, fromPart, false, "T0", eval.Alias);
														infos.SqlQueryStrings.Add(query);
														infos.SqlQueryFactories.Add(infos.Query.MainFactory);
												}
												else
												{
														VallaraCollection currentCollection = null;
														string collectionCacheKey = null;

														if (infos.Query.UseQueryCache)
														{
																// The chain of concrete class names serves as the
																// from-part of the cache key.
																collectionCacheKey = _getQueryKey(infos.Query, tableName, false);
																currentCollection = _getCachedCollection(infos.Cache, collectionCacheKey);
														}
														if (currentCollection != null)
																collections.Add(currentCollection);
														else
														{
																query = _sqlGetQueryString(infos.Query, fromPart, false, "T0", eval.Alias);
																currentCollection = _getCollection(infos, classMap, collectionCacheKey, query);
																collections.Add(currentCollection);
														}
												}
										}
								}
						}
						while (_resolveJoinAbstract(0, joinInfos));
						// The loop overwrote the where clause with batch clauses, so the caller's
						// clause is put back.
						infos.Query.SetSqlWhereClause(fixedWhereClause);
				}

				/// <summary>
				/// Bit i of sortBits picks DESC for expression i. For example, two expressions with
				/// sortBits 2 give "A ASC, B DESC". An empty array gives "".
				/// </summary>
				private static string _getSqlOrderBy(VallaraExpression[] sortExpressions, int sortBits, PrinoraSqlEvaluator sqlEvaluator)
				{
						string sqlOrderByClause = "";
						for (int i = 0; i < sortExpressions.Length; i++)
						{
								if (i > 0)
										sqlOrderByClause += ", ";
								sqlOrderByClause += sortExpressions[i].ToSql(sqlEvaluator);
								sqlOrderByClause += " " + (((sortBits & (1 << i)) == 0) ? "ASC" : "DESC");
						}
						return sqlOrderByClause;
				}

				/// <summary>
				/// Advances the edges like a counter: the last edge moves first, and when it is at
				/// its end the previous edge moves and every later edge is reset. With 2 and 3
				/// concrete classes this gives 6 combinations, then false.
				/// </summary>
				private static bool _resolveJoinAbstract(int p, SqlJoinInfosCollection joinInfos)
				{
						bool res = false;
						if (p + 1 < joinInfos.Count)
						{
								res = _resolveJoinAbstract(p + 1, joinInfos);
						}
						if (!res)
						{
								res = joinInfos[p].MoveNext();
								if (res)
								{
										for (int i = p + 1; i < joinInfos.Count; i++)
										{
												joinInfos[i].Reset();
										}
								}
						}
						return res;
				}

				/// <summary>
				/// Rejects conflicting options and decides whether paging can stay in SQL.
				/// </summary>
				private static void _processRequirements(QueryInfos infos)
				{
						if (!string.IsNullOrEmpty(infos.Query.WhereExpression) && !string.IsNullOrEmpty(infos.Query.SqlWhereClause))
								throw new VallaraException("Can't define both WhereExpression and SqlWhereClause in QueryContext");

						if (infos.ReturnSqlQuery)
						{
								if (!string.IsNullOrEmpty(infos.Query.DistinctOnExpression))
								{
										throw new VallaraException("Can't set distinctOn on direct SQL request");
								}
								if (infos.AfterShuchThatExpression != null)
								{
										throw new VallaraException("WhereExpression can't be converted in SQL clause");
								}
						}

						// A total count needs every row, so paging always moves to memory.
						if (infos.Query.ComputePagingTotalCount)
						{
								_resetPaging(infos);
						}
						else if (infos.ContainsPaging)
						{
								// Paging moves to memory when SQL cannot give the right rows: an
								// in-memory filter, an in-memory sort, an abstract factory queried
								// once per subclass, a dialect without paging, or a distinct-on.
								if (infos.AfterShuchThatExpression != null
								|| infos.SortAfter
								|| infos.Query.MainFactory.IsAbstract
								|| !infos.Query.ConnectionInfo.Dialect.AllowPaging
								|| !string.IsNullOrEmpty(infos.Query.DistinctOnExpression))
								{
										_resetPaging(infos);
								}

						}
				}

				#endregion

				#region marker/collection key

				/// <summary>
				/// Builds the from-part of the key from the main factory and the extra factory
				/// names in order. For example: "Order,Customer".
				/// </summary>
				private static string _getQueryKey(PrinoraQueryContext query, bool forMarkers)
				{
						string mainFactoryKey = query.MainFactory.Name;
						if (query.ExtraFactories != null && query.ExtraFactories.Length > 0)
						{
								for (int i = 0; i < query.ExtraFactories.Length; i++)
								{
										mainFactoryKey = mainFactoryKey + "," + query.ExtraFactories[i].Name;
								}
						}
						return _getQueryKey(query, mainFactoryKey, forMarkers);
				}

				/// <summary>
				/// Uses the concrete class currently chosen for each join edge, so each combination
				/// gets its own key.
				/// </summary>
				private static string _getQueryKey(PrinoraQueryContext query, SqlJoinInfosCollection joinInfos, bool forMarkers)
				{
						string mainFactoryKey = query.MainFactory.Name;
						for (int i = 0; i < joinInfos.Count; i++)
						{
								mainFactoryKey = mainFactoryKey + "," + joinInfos[i].Current.Name;
						}
						return _getQueryKey(query, mainFactoryKey, forMarkers);
				}

				private static string _getQueryKey(PrinoraQueryContext query, string fromKey, bool forMarkers)
				{
						// Queries for some properties only, or with filter value batches, get no
						// key, so they are never cached.
						if (query.PropertiesToQuery != null)
								return null;
						if (query.FilterValuesForIndex != null && query.FilterValuesForIndex.Length > 0)
								return null;

						string indexKey = "";
						// Adds the index name and each key value, formatted and quoted through the
						// property's domain and separated by commas.
						if (query.IndexToQuery != null && query.ValuesForIndex != null && query.ValuesForIndex.Length > 0)
						{
								indexKey = query.IndexToQuery.Name + ":";
								for (int i = 0; i < query.ValuesForIndex.Length; i++)
								{
										string quotedVal = VallaraString.Quote(query.IndexToQuery.Properties[i].RawDomain.FormatValue(query.ValuesForIndex[i]));
										if (i > 0)
												indexKey += ",";
										indexKey += quotedVal;
								}
						}
						// The SQL clause is preferred over the expression text because it holds
						// the conditions of the current batch.
						string whereKey = (string.IsNullOrEmpty(query.SqlWhereClause) ? query.WhereExpression : query.SqlWhereClause);
						string orderbyKey = (string.IsNullOrEmpty(query.SqlOrderByClause) ? query.OrderByExpression : query.SqlOrderByClause);

						return _getQueryKey(fromKey, whereKey, orderbyKey, indexKey, query.StartResultPos, query.MaxResultCount);
				}

				/// <summary>
				/// For example, "Order", "X = 1", "A ASC", "", -1 and 100 give "Order/X = 1/A
				/// ASC//-1/100".
				/// </summary>
				private static string _getQueryKey(string fromKey, string whereKey, string orderbyKey, string indexKey, int startResultPos, int maxResultCount)
				{
						return fromKey + '/' + whereKey + '/' + orderbyKey + "/" + indexKey + "/" + startResultPos + "/" + maxResultCount;
				}

				#endregion

				#region where clauses

				private static string _getSqlWhereClause(PrinoraQueryContext query, Filters filters, ref int posInValues, PrinoraSqlEvaluator sqlEvaluator)
				{
						return _getSqlWhereClause(query, query.MainFactory, query.SqlWhereClause, filters, ref posInValues, sqlEvaluator);
				}

				/// <summary>
				/// Picks the WHERE source: the SQL-capable filter expression first, else the raw
				/// clause, else none, which is an error when extra factories exist. It then ANDs in
				/// the next batch of filter values and puts aliases in place of "[Name]"
				/// placeholders.
				/// </summary>
				private static string _getSqlWhereClause(PrinoraQueryContext query, VallaraBaseObject.Factory mainFactory, string sqlWhereClause, Filters filters, ref int posInValues, PrinoraSqlEvaluator sqlEvaluator)
				{
						string expr = null;
						VallaraBaseObject.Factory[] extraFactories = null;
						if (filters.SqlWhere != null)
						{
								expr = filters.SqlWhere.ToSql(sqlEvaluator);
						}
						else if (!string.IsNullOrEmpty(sqlWhereClause))
						{
								expr = sqlWhereClause;
								extraFactories = query.ExtraFactories;
						}
						else
						{
								if (query.ExtraFactories != null && query.ExtraFactories.Length > 0)
										throw new VallaraException("Invalid query : some extra factories are provided but SQL 'where' clause is missing");
						}

						// posInValues is -1 once every batch has been used. Until then, each call
						// adds one batch and moves the position forward.
						if (posInValues != -1)
						{
								expr = _sqlCombineConditions(expr, _getIndexValuesSqlCondition(query, ref posInValues));
						}

						if (extraFactories != null && extraFactories.Length > 0)
						{
								// Each "[FactoryName]" in a raw clause becomes that factory's
								// alias. The main factory's placeholder is replaced last.
								foreach (VallaraBaseObject.Factory extFactory in extraFactories)
								{
										string oldSqlStr = sqlWhereClause;
										expr = expr.Replace("[" + extFactory.Name + "]", sqlEvaluator.Alias[extFactory]);
										if (expr == oldSqlStr)
										{
												throw new VallaraException("Invalid query : [" + extFactory.Name + "] is missing in the SQL 'where' clause.");
										}
								}
								expr = expr.Replace("[" + mainFactory.Name + "]", sqlEvaluator.Alias[mainFactory]);
						}

						return expr;
				}

				private static string _getIndexValuesSqlCondition(PrinoraQueryContext query)
				{
						int pos = -1;
						return _getIndexValuesSqlCondition(query, ref pos);
				}

				/// <summary>
				/// With pos below zero, this clears the filter values on the query and returns the
				/// equality for ValuesForIndex when there are any. Otherwise it emits the batch
				/// starting at pos and moves pos forward.
				/// </summary>
				private static string _getIndexValuesSqlCondition(PrinoraQueryContext query, ref int pos)
				{
						object[] allValues = query.FilterValuesForIndex;
						if (pos < 0)
						{
								query.SetFilterValuesForIndex(null);
								if (query.ValuesForIndex.Length > 0)
								{
										return _getIndexValuesSqlCondition(query, query.ValuesForIndex, false);
								}
								else
								{
										pos = 0;
								}
						}

						if (allValues == null || allValues.Length == 0 || pos >= allValues.Length)
						{
								pos = -1;
								return null;
						}

						StringBuilder sqlWhereClause = new StringBuilder();
						// A one-column index uses "COL IN (v1, v2, ...)". A wider index uses "(A =
						// 1 AND B = 2) OR (...)".
						bool inExpression = query.IndexToQuery.Properties.Length == 1;
						if (inExpression)
						{
								string scope = null;
								// With extra factories, the column is written as "[Main].COL" so
								// that the placeholder step can give it the main alias.
								if (query.ExtraFactories != null && query.ExtraFactories.Length > 0)
										scope = "[" + query.MainFactory.Name + "]";
								string columnName = query.IndexToQuery.Properties[0].ColumnName;
								if (scope != null)
										columnName = scope + "." + columnName;
								sqlWhereClause.Append(query.ConnectionInfo.Dialect.BracketName(columnName));
								sqlWhereClause.Append(" IN (");
						}
						for (int i = 0; i < IndexValuesGroupSize; ++i)
						{
								if (i > 0)
								{
										if (inExpression)
												sqlWhereClause.Append(", ");
										else
												sqlWhereClause.Append(" OR ");
								}

								string oneCondition = _getIndexValuesSqlCondition(query, allValues[pos], inExpression);
								if (!inExpression)
										oneCondition = _surrondCondition(oneCondition);
								sqlWhereClause.Append(oneCondition);

								pos++;
								// Reaching the end sets pos to -1. For example, 12 values give an
								// IN with 10 and pos 10, then an IN with 2 and pos -1.
								if (pos == allValues.Length)
								{
										pos = -1;
										break;
								}
						}
						if (inExpression)
						{
								sqlWhereClause.Append(")");
						}
						return sqlWhereClause.ToString();
				}

				/// <summary>
				/// Pairs values with properties by position. In IN mode each value is written
				/// alone, and a null becomes NULL. Otherwise it writes "COL = v" or "COL IS NULL"
				/// joined by AND. SQL "= NULL" never matches, hence IS NULL. No values give null.
				/// </summary>
				private static string _getPropValuesSqlCondition(VallaraProperty[] props, PrinoraSqlDialect dialect, System.Collections.IEnumerable values, string tablePrefix, bool inExpression)
				{
						StringBuilder sqlWhereClause = new StringBuilder();
						int i = 0;
						foreach (object val in values)
						{
								if (!inExpression && i > 0)
								{
										sqlWhereClause.Append(" AND ");
								}
								P prop = props[i];

								string strValue = null;
								if (val != null)
								{
										strValue = prop.Domain.FormatSqlValue(dialect, val);
								}

								if (inExpression)
								{
										if (strValue == null)
												sqlWhereClause.Append("NULL");
										else
												sqlWhereClause.Append(strValue);
								}
								else
								{
										string columnName = prop.ColumnName;
										if (tablePrefix != null)
												columnName = tablePrefix + "." + columnName;
										sqlWhereClause.Append(dialect.BracketName(columnName));
										if (strValue == null)
										{
												sqlWhereClause.Append(" IS NULL");
										}
										else
										{
												sqlWhereClause.Append(" = ");
												sqlWhereClause.Append(strValue);
										}
								}

								++i;
						}
						return VallaraString.NullIfEmpty(sqlWhereClause.ToString());
				}

				/// <summary>
				/// A single value is wrapped as a one-element sequence. A table prefix is only
				/// needed for the non-IN form, because the IN form already scopes its column.
				/// </summary>
				private static string _getIndexValuesSqlCondition(PrinoraQueryContext query, object value, bool inExpression)
				{
						StringBuilder sqlWhereClause = new StringBuilder();
						string tablePrefix = null;

						if (!inExpression && query.ExtraFactories != null && query.ExtraFactories.Length > 0)
								tablePrefix = "[" + query.MainFactory.Name + "]";

						System.Collections.IEnumerable enumerator;
						if (value is System.Collections.IEnumerable)
								enumerator = (System.Collections.IEnumerable)value;
						else
								enumerator = new object[] { value };

						return _getPropValuesSqlCondition(query.IndexToQuery.Properties, query.ConnectionInfo.Dialect, enumerator, tablePrefix, inExpression);
				}

				/// <summary>
				/// Turns ValuesForIndex into a WHERE condition. Filter values are not added here
				/// but batch by batch in _getSqlWhereClause. The two kinds of values cannot be used
				/// together.
				/// </summary>
				private static void _addIndexValuesInWhereClause(QueryInfos infos, Filters filters)
				{
						if (infos.Query.ValuesForIndex.Length == 0)
						{
								if (infos.Query.FilterValuesForIndex == null || infos.Query.FilterValuesForIndex.Length == 0)
								{
										return;
								}
								// Filter value batches only work against the database. Patching
								// and the query cache are turned off, since the per-batch results
								// are not cached.
								VallaraCore.Assert(infos.Query.QueryTarget == PrinoraQueryContext.QueryTargetEnum.Database);
								infos.Query.SetPatchCollection(false);
								infos.Query.SetUseQueryCache(false);
						}
						else
						{
								if (infos.Query.FilterValuesForIndex != null && infos.Query.FilterValuesForIndex.Length > 0)
								{
										throw new VallaraException("Can't define both FilterValuesForIndex and ValuesForIndex in QueryContext");
								}
						}

						// A raw clause gets the equality condition put in front of it as SQL text.
						if (!string.IsNullOrEmpty(infos.Query.SqlWhereClause))
						{
								string existingClause = infos.Query.SqlWhereClause;
								string newClause = infos.Query.ValuesForIndex.Length > 0 ? _getIndexValuesSqlCondition(infos.Query) : null;
								if (string.IsNullOrEmpty(existingClause))
								{
										existingClause = newClause;
								}
								else
								{
										existingClause = _sqlCombineConditions(newClause, existingClause);
								}
								infos.Query.SetSqlWhereClause(existingClause);
						}
						else
						{
								// Otherwise the equality is added as an expression to both the
								// full filter and the SQL filter, so it reaches the WHERE and the
								// in-memory re-check.
								VallaraExpression condExpr = null;
								if (infos.Query.ValuesForIndex.Length > 0)
								{
										condExpr = _getIndexValuesExpression(infos.Query, infos.Query.ValuesForIndex);
								}

								if (filters.OrignalExpression == null)
								{
										filters.OrignalExpression = condExpr;
								}
								else if (condExpr != null)
										filters.OrignalExpression = new VallaraBinaryExpression(VallaraOperator.AndOperator, filters.OrignalExpression, condExpr);

								if (filters.SqlWhere == null)
										filters.SqlWhere = condExpr;
								else if (condExpr != null)
										filters.SqlWhere = new VallaraBinaryExpression(VallaraOperator.AndOperator, filters.SqlWhere, condExpr);
						}
				}

				/// <summary>
				/// Builds an equality per index property, ANDed. For example, an index (A,B) with
				/// values [1,2] gives (A = 1) AND (B = 2). Fewer values than properties give a
				/// condition on the first columns only.
				/// </summary>
				private static VallaraExpression _getIndexValuesExpression(PrinoraQueryContext query, object value)
				{
						System.Collections.IEnumerable enumerator;
						if (value is System.Collections.IEnumerable)
								enumerator = (System.Collections.IEnumerable)value;
						else
								enumerator = new object[] { value };

						VallaraBinaryExpression res = null;
						int i = 0;
						foreach (object oneValue in enumerator)
						{
								VallaraProperty prop = query.IndexToQuery.Properties[i];
								VallaraBinaryExpression condExpr = new VallaraBinaryExpression(VallaraOperator.EqualOperator, prop.Expression, new VallaraConstantExpression(prop.Domain, oneValue));
								if (res == null)
										res = condExpr;
								else
										res = new VallaraBinaryExpression(VallaraOperator.AndOperator, res, condExpr);
								i++;
						}
						return res;
				}

				#endregion

				#region sort utils

				/// <summary>
				/// Without an order-by, the sort follows the unique index. Otherwise the parsed
				/// sort keys are used, with missing primary-key properties added so that rows equal
				/// on the requested keys still come back in a fixed order.
				/// </summary>
				private static void _computeSortExpressions(QueryInfos infos, List<VallaraCompositionExpression> compExprs)
				{
						VallaraIndex mandatoryIndex = infos.Query.IndexToQuery.MakeUnique();
						VallaraIndex pk = infos.Query.MainFactory.PrimaryKey;
						if (string.IsNullOrEmpty(infos.Query.OrderByExpression))
						{
								infos.SortExpressions = mandatoryIndex.Expressions;
								infos.SortBits = mandatoryIndex.UseAscendingSortOrder ? 0 : -1;
						}
						else
						{
								VallaraArrayList totalOrderByClause = new VallaraArrayList();
								infos.SortBits = infos.Query.MainFactory.ParseSortExpressions(infos.Query.OrderByExpression, totalOrderByClause);

								List<string> toRemove = new List<string>();
								foreach (P prop in pk.Properties)
								{
										toRemove.Add(prop.Name);
								}

								bool handled = true;
								for (int i = 0; i < totalOrderByClause.Count; ++i)
								{
										VallaraExpression expr = (VallaraExpression)totalOrderByClause[i];
										// A composition key is added to the joins. Any other
										// non-property key, or a volatile property, cannot go into
										// SQL, so sorting moves to memory.
										if (!(expr is VallaraPropertyExpression))
										{
												if (!(expr is VallaraCompositionExpression))
												{
														handled = false;
														break;
												}
												compExprs.Add((VallaraCompositionExpression)expr);
										}
										else
										{
												P prop = ((VallaraPropertyExpression)expr).Property;
												if (prop.IsVolatile)
												{
														handled = false;
														break;
												}
												toRemove.Remove(prop.Name);
										}
								}

								if (!handled)
								{
										if (infos.ReturnSqlQuery)
										{
												throw new VallaraException("Can't prepare query for direct SQL request : sort expression is not SQL compatible");
										}
										infos.SortAfter = true;
										infos.SortExpressions = mandatoryIndex.Expressions;
										infos.SortBits = mandatoryIndex.UseAscendingSortOrder ? 0 : -1;
								}
								else
								{
										// For example, "Name DESC" with primary key Id gives
										// [Name, Id].
										foreach (P prop in pk.Properties)
										{
												if (toRemove.Contains(prop.Name))
												{
														totalOrderByClause.Add(new VallaraPropertyExpression(prop, null));
												}
										}
										infos.SortExpressions = new VallaraExpression[totalOrderByClause.Count];
										totalOrderByClause.CopyTo(infos.SortExpressions);
								}
						}
				}

				#endregion

				#region join utils

				/// <summary>
				/// Flattens a path from its last step backwards. For a path Client.Address.City the
				/// list is [City, Address, Client]. A path whose first part is missing adds null as
				/// its last entry.
				/// </summary>
				private static void _fillJoinInfosRec(VallaraCompositionExpression compExpr, List<VallaraProperty> list)
				{
						list.Add(((VallaraPropertyExpression)compExpr.Expression2).Property);
						if (compExpr.Expression1 == null)
						{
								list.Add(null);
						}
						else if (compExpr.Expression1 is VallaraCompositionExpression)
						{
								_fillJoinInfosRec((VallaraCompositionExpression)compExpr.Expression1, list);
						}
						else
						{
								list.Add(((VallaraPropertyExpression)compExpr.Expression1).Property);
						}
				}

				/// <summary>
				/// Walks each flattened path from its start and adds one edge per step. The link
				/// property is list[i-1], and the target is the class declaring list[i-2]. Each
				/// step's target is the next step's source.
				/// </summary>
				private static void _fillJoinInfos(VallaraBaseObject.Factory mainFactory, List<VallaraCompositionExpression> compExprs, SqlJoinInfosCollection joinInfos)
				{
						joinInfos.Clear();
						foreach (VallaraCompositionExpression compExpr in compExprs)
						{
								VallaraBaseObject.Factory curFactory = mainFactory;
								VallaraBaseObject.Factory prevFactory = null;
								List<VallaraProperty> list = new List<VallaraProperty>();
								_fillJoinInfosRec(compExpr, list);
								for (int i = list.Count; i > 1; i--)
								{
										prevFactory = (VallaraBaseObject.Factory)list[i - 2].DeclaringClass;
										SqlJoinInfos info = new SqlJoinInfos(list[i - 1], curFactory, prevFactory);
										joinInfos.AddIfNoExist(info);
										curFactory = prevFactory;
								}
						}
				}

				/// <summary>
				/// Builds the ON condition from the link property's index expression: each property
				/// argument on the parent equals the matching index property on the child, ANDed.
				/// Returns null with no index expression. Table names stand in for missing aliases.
				/// </summary>
				private static string _getJoinCondition(VallaraProperty prop, VallaraBaseObject.Factory parentFactory, string parentVar, VallaraBaseObject.Factory childFactory, string childVar)
				{
						VallaraIndexExpression idxExpr = prop.IndexExpression;
						if (idxExpr == null)
								return null;
						if (parentVar == null)
								parentVar = parentFactory.TableName;
						if (childVar == null)
								childVar = childFactory.TableName;

						string res = null;

						VallaraProperty[] destProps = idxExpr.Index.Properties;
						VallaraExpression[] exprs = idxExpr.Args;
						for (int i = 0; i < exprs.Length; i++)
						{
								if (exprs[i] is VallaraPropertyExpression)
								{
										VallaraProperty prop1 = ((VallaraPropertyExpression)exprs[i]).Property;
										VallaraProperty prop2 = destProps[i];
										string cond = parentVar + "." + prop1.ColumnName + " = " + childVar + "." + prop2.ColumnName;
										res = (res == null ? cond : res + " AND " + cond);
								}
						}
						return res;
				}

				#endregion

				#region from utils

				/// <summary>
				/// Gets the factory's table name for this connection and brackets it with the
				/// dialect when asked.
				/// </summary>
				private static string _sqlGetTableName(VallaraBaseObject.Factory factory, PrinoraSqlConnectionInfo cnxInfo, bool bracketed)
				{
						string tableName = factory.GetTableName(cnxInfo);
						if (bracketed)
								return cnxInfo.Dialect.BracketName(tableName);
						else
								return tableName;
				}

				#endregion

				#region select utils

				/// <summary>
				/// A flat table stores FlatCount copies of the properties in one row. The column
				/// list repeats the properties for each slot. For example, 2 slots of A and B give
				/// A01,B01,A02,B02, skipping flat-index and skipped columns.
				/// </summary>
				private static string _getFlatSqlColumnNames(VallaraBaseObject.Factory factory, PrinoraSqlDialect dialect, VallaraCache cache)
				{
						StringBuilder result = new StringBuilder();

						int count = 0;
						for (int i = 1; i <= factory.FlatCount; ++i)
						{
								foreach (VallaraProperty p in factory.Properties)
								{
										if (VallaraBaseObject.SkipColumn(cache, p, dialect))
												continue;
										if (p.IsFlatIndex)
												continue;

										if (count++ > 0) result.Append(",");
										result.Append(dialect.BracketName(_getFlatPropertyName(factory, p, i)));
								}
						}

						return result.ToString();
				}

				/// <summary>
				/// Middle puts the slot between prefix and column: prefix "P", slot 3, column "AMT"
				/// give "P03AMT". End puts it after: "AMT03". Slots from 10 on are not padded, as
				/// in "AMT12". None uses the plain column.
				/// </summary>
				private static string _getFlatPropertyName(VallaraBaseObject.Factory factory, VallaraProperty prop, int flatI)
				{
						string result;

						if (factory.FlatFormat == VallaraClass.FlatModeEnum.Middle)
						{
								result = factory.FlatPrefix;
								if (flatI < 10)
										result += "0" + flatI;
								else
										result += flatI;
								result += prop.ColumnName;

								return result;
						}
						else if (factory.FlatFormat == VallaraClass.FlatModeEnum.None)
								return prop.ColumnName;
						else if (factory.FlatFormat == VallaraClass.FlatModeEnum.End)
						{
								result = "";
								if (factory.FlatPrefix != null)
								{
										result = factory.FlatPrefix;
								}
								result += prop.ColumnName;
								if (flatI < 10)
										result += "0" + flatI;
								else
										result += flatI;

								return result;
						}
						else
						{
								VallaraCore.Assert(false);
								return prop.ColumnName;
						}
				}

				#endregion

				#region private SQL queries constructor

				private static string _sqlCombineOriginalTableJoin(VallaraBaseObject.Factory factory, string sqlCondition, bool prefixed)
				{
						return factory.SqlCombineOriginalTableJoin(sqlCondition, prefixed);
				}

				/// <summary>
				/// Builds the select list. Flat tables use the slot columns when the dialect has no
				/// extra columns. Primary-only asks take the key columns. Otherwise each property
				/// is filtered by key membership, skip rules and load-on-demand. Properties from
				/// outside the factory's hierarchy use the alias stored for their declaring
				/// factory.
				/// </summary>
				private static string _sqlGetColumnNames(VallaraBaseObject.Factory factory, Dictionary<VallaraBaseObject.Factory, string> extraFactories, PrinoraSqlConnectionInfo cnxInfo, VallaraProperty[] properties, bool doPrimary, bool doNonPrimary, bool prefixByTable, string tableAlias, bool forReadAccess)
				{
						PrinoraSqlDialect dialect = cnxInfo.Dialect;
						if (!dialect.HasExtraColumns() && factory.IsFlatTable)
								return _getFlatSqlColumnNames(factory, dialect, null);

						string tableName = tableAlias;
						if (prefixByTable)
						{
								if (!string.IsNullOrEmpty(tableName))
										tableName += ".";
								tableName += _sqlGetTableName(factory, cnxInfo, true);
						}

						StringBuilder result = new StringBuilder();
						if (doPrimary && !doNonPrimary)
						{
								VallaraIndex primaryIndex = factory.PrimaryKey;
								primaryIndex.AppendSqlColumnNames(dialect, tableName, null, result);
						}
						else
						{
								int count = 0;
								foreach (VallaraProperty prop in properties)
								{
										if (VallaraBaseObject.SkipColumn(null, prop, dialect))
												continue;
										if (!doPrimary && prop.BelongsToPrimaryKey)
												continue;
										if (!doNonPrimary && !prop.BelongsToPrimaryKey)
												continue;
										if (forReadAccess && prop.ShouldBeLoadedOnDemand && dialect.HasExtraColumns())
										{
												continue;
										}

										if (count++ > 0) result.Append(",");
										if (!factory.IsAssignableFrom(prop.DeclaringClass))
										{
												string useTableName;
												if (extraFactories.TryGetValue((VallaraBaseObject.Factory)prop.DeclaringClass, out useTableName))
												{
														string useFullTableName = useTableName;
														if (prefixByTable)
														{
																if (!string.IsNullOrEmpty(useFullTableName))
																		useFullTableName += ".";
																useFullTableName += _sqlGetTableName((VallaraBaseObject.Factory)prop.DeclaringClass, cnxInfo, true);
														}
														prop.AppendSqlColumnName(dialect, useFullTableName, false, result);
												}
												else
												{
														prop.AppendSqlColumnName(dialect, tableName, false, result);
												}
										}
										else
										{
												prop.AppendSqlColumnName(dialect, tableName, false, result);
										}
								}
						}

						return result.ToString();
				}

				/// <summary>
				/// Same selection rules without extra factories, so every column is qualified with
				/// the main table name. This version supplies the default ORDER BY columns.
				/// </summary>
				private static string _sqlGetColumnNames(VallaraBaseObject.Factory factory, PrinoraSqlConnectionInfo cnxInfo, VallaraProperty[] properties, bool doPrimary, bool doNonPrimary, bool prefixByTable, string tableAlias, bool forReadAccess)
				{
						PrinoraSqlDialect dialect = cnxInfo.Dialect;
						if (!dialect.HasExtraColumns() && factory.IsFlatTable)
								return _getFlatSqlColumnNames(factory, dialect, null);

						string tableName = tableAlias;
						if (prefixByTable)
						{
								if (!string.IsNullOrEmpty(tableName))
										tableName += ".";
								tableName += _sqlGetTableName(factory, cnxInfo, true);
						}

						StringBuilder result = new StringBuilder();
						if (doPrimary && !doNonPrimary)
						{
								VallaraIndex primaryIndex = factory.PrimaryKey;
								primaryIndex.AppendSqlColumnNames(dialect, tableName, null, result);
						}
						else
						{
								int count = 0;
								foreach (VallaraProperty prop in properties)
								{
										if (VallaraBaseObject.SkipColumn(null, prop, dialect))
												continue;
										if (!doPrimary && prop.BelongsToPrimaryKey)
												continue;
										if (!doNonPrimary && !prop.BelongsToPrimaryKey)
												continue;
										if (forReadAccess && prop.ShouldBeLoadedOnDemand && dialect.HasExtraColumns())
										{
												continue;
										}

										if (count++ > 0) result.Append(",");
										prop.AppendSqlColumnName(dialect, tableName, false, result);
								}
						}

						return result.ToString();
				}

				#endregion

				#region where utils

				/// <summary>
				/// Wraps a condition in parentheses unless one outer pair already encloses all of
				/// it. "(a AND b)" is returned as it is. "(a) AND (b)" goes back to depth 0 before
				/// the end and becomes "((a) AND (b))". Null or one-character strings are returned
				/// unchanged.
				/// </summary>
				private static string _surrondCondition(string sqlWhereClause)
				{
						bool alreadySurrond = false;

						/* check if the pattern of the sql where clause is already surrounded */
						if (sqlWhereClause == null || sqlWhereClause.Length < 2)
								return sqlWhereClause;

						if (sqlWhereClause[0] == '(' && sqlWhereClause[sqlWhereClause.Length - 1] == ')')
						{
								int par = 1;
								int i = 1;
								while (i < sqlWhereClause.Length && par > 0)
								{
										if (sqlWhereClause[i] == '(')
												par++;
										else if (sqlWhereClause[i] == ')')
												par--;
										i++;
								}
								alreadySurrond = (par == 0 && i == sqlWhereClause.Length);
						}

						if (alreadySurrond)
								return sqlWhereClause;
						else
								return "(" + sqlWhereClause + ")";
				}

				/// <summary>
				/// A null side gives the other side unchanged. Both sides are wrapped so operator
				/// precedence inside them cannot leak across the AND.
				/// </summary>
				internal static string _sqlCombineConditions(string cond1, string cond2)
				{
						if (cond1 == null) return cond2;
						if (cond2 == null) return cond1;

						return _surrondCondition(cond1) + " AND " + _surrondCondition(cond2);
				}

				/// <summary>
				/// Restricts rows to the cache's parameter values: "COL = value" for each cache
				/// parameter property, ANDed, with a history range after historized ones. Returns
				/// null when there are none, so the WHERE is unchanged.
				/// </summary>
				internal static string _sqlGetCacheConditions(VallaraBaseObject.Factory factory, VallaraCache cache)
				{
						if (factory.CacheParameterProperties.Length == 0)
								return null;

						PrinoraSqlDialect dialect = cache.ConnectionInfo.Dialect;
						StringBuilder conditions = new StringBuilder();
						bool hasCondition = false;
						foreach (VallaraProperty prop in factory.CacheParameterProperties)
						{
								if (hasCondition)
										conditions.Append(" AND ");
								hasCondition = true;

								VallaraProperty historyProperty = prop;
								historyProperty.AppendSqlColumnName(dialect, null, false, conditions);
								conditions.Append(" = ");
								conditions.Append(historyProperty.RawDomain.FormatSqlValue(dialect, cache.GetParameterValue(historyProperty.CacheParameter)));
								if (cache != null && historyProperty.IsHistorized)
										conditions.Append (_getSqlHistoryRangeString(cache));
						}
						return conditions.ToString();
				}

				/// <summary>
				/// Returns an empty string without historization support, or when the validity time
				/// is the current UTC time. Otherwise it returns a BETWEEN test of the validity
				/// time against the row's history bounds.
				/// </summary>
				private static string _getSqlHistoryRangeString(VallaraCache cache)
				{
						if (!cache.BizlogSupportsHistorization)
								return string.Empty;
					
						if (cache.HistoryValidityTime == VallaraTimestamp.UtcNow)
								return "";
					
						return " AND (" + cache.HistoryValidityTime + " BETWEEN HISTORY_MinTime AND HISTORY_MaxTime)";
				}

				#endregion

				#region SQL statement for querying factory

				internal static string SqlGetQueryString(PrinoraQueryContext query)
				{
						return _sqlGetQueryString(query, null, null);
				}

				private static string _sqlGetQueryString(PrinoraQueryContext query, string fromClause, string tableAlias)
				{
						return _sqlGetQueryString(query, fromClause, false, tableAlias, null);
				}

				internal static string _sqlGetQueryString(PrinoraQueryContext query, string fromClause, bool prefixByTable, string tableAlias)
				{
						return _sqlGetQueryString(query, fromClause, prefixByTable, tableAlias, null);
				}

				/// <summary>
				/// Puts together the final statement: all properties by default, the factory's
				/// QueryLimit when none was given, a default FROM from the dialect, cache
				/// conditions ANDed before the WHERE, the original-table join added, and the index
				/// columns as default ORDER BY. The dialect then adds paging.
				/// </summary>
				private static string _sqlGetQueryString(PrinoraQueryContext query, string fromClause, bool prefixByTable, string tableAlias, Dictionary<VallaraBaseObject.Factory, string> extraFactories)
				{
						VallaraCache cache = (query.MainManager == null ? null : query.MainManager.Cache);
						VallaraProperty[] properties = query.PropertiesToQuery;
						PrinoraSqlConnectionInfo cnxInfo = query.ConnectionInfo;
						int queryLimit = query.MaxResultCount;
						string sqlWhereClause = query.SqlWhereClause;
						string sqlOrderByClause = query.SqlOrderByClause;

						if (properties == null)
						{
								properties = query.MainFactory.Properties;
						}
						if (queryLimit < 0)
								queryLimit = query.MainFactory.QueryLimit;


						string columns = _sqlGetColumnNames(query.MainFactory, extraFactories, cnxInfo, properties, true, true, prefixByTable, tableAlias, true);

						if (string.IsNullOrEmpty(fromClause))
						{
								fromClause = cnxInfo.Dialect.GetSqlFromClause(query.UseDistributedCache, _sqlGetTableName(query.MainFactory, cnxInfo, true));
						}

						sqlWhereClause = _sqlCombineConditions(_sqlGetCacheConditions(query.MainFactory, cache), sqlWhereClause);
						// combine the original table join of complex factories with the where clause
						sqlWhereClause = _sqlCombineOriginalTableJoin(query.MainFactory, sqlWhereClause, cnxInfo.Dialect.HasExtraColumns());

						if (string.IsNullOrEmpty(sqlOrderByClause))
						{
								if (query.IndexToQuery != null)
										sqlOrderByClause = _sqlGetColumnNames(query.MainFactory, cnxInfo, query.IndexToQuery.Properties, true, true, prefixByTable, tableAlias, true);
						}
						return cnxInfo.Dialect.GetSqlQueryString(columns, fromClause, sqlWhereClause, sqlOrderByClause, query.StartResultPos, queryLimit);
				}

				#endregion

				#region Util on Index

				/// <summary>
				/// Builds a lexicographic comparison predicate over the index columns. Returns null
				/// when there are no values. ops must give one operator per value.
				/// </summary>
				internal static string GetSqlPositionPredicate(VallaraCache cache, VallaraProperty[] properties, PrinoraSqlDialect dialect, object[] vals, int[] ops, string tableAlias)
				{
						if (vals == null || vals.Length == 0)
								return null;

						VallaraCore.Assert(ops.Length == vals.Length);

						return _getSqlPositionPredicate(cache, properties, dialect, vals, ops, tableAlias);
				}

				/// <summary>
				/// The bound markers compare beyond every value. Less-than against the upper marker
				/// always holds, greater-than against the lower marker always holds, and anything
				/// else never does.
				/// </summary>
				private static string _outOfBoundTest(object val, int op)
				{
						switch (op)
						{
								case OpLess:
								case OpLessOrEqual:
										return (val == VallaraIndex.OutOfUpperBound ? TruePredicate : FalsePredicate);

								case OpGreater:
								case OpGreaterOrEqual:
										return (val == VallaraIndex.OutOfLowerBound ? TruePredicate : FalsePredicate);

								case OpEqual:
										return FalsePredicate;

								default:
										throw new VallaraException("bad operator: " + op);
						}
				}

				// comparison with null in SQL is very special
				private static string _nullTest(string columnName, int op, bool strict)
				{
						// Null sorts lowest. "col <= null" only holds for null, "col < null" never
						// holds, and non-strict ">= null" always holds. In strict mode, used for
						// columns before the last, <= becomes never and >= becomes IS NOT NULL.
						switch (op)
						{
								case OpLessOrEqual:
										return (strict ? FalsePredicate : columnName + " IS NULL");
								case OpLess:
										return FalsePredicate;

									// the semantics of our comparison order is that null < 'a'
								case OpGreaterOrEqual:
										return (strict ? columnName + " IS NOT NULL" : TruePredicate);
								case OpGreater:
										return columnName + " IS NOT NULL";

								case OpEqual:
										VallaraCore.Assert(!strict);
										return columnName + " IS NULL";

								default:
										throw new VallaraException("bad operator: " + op);
						}
				}

				/// <summary>
				/// Strict mode drops the "or equal" part, turning &lt;= into &lt; and &gt;= into
				/// &gt;. An equal operator must not be strict.
				/// </summary>
				private static string _getOpString(int op, bool strict)
				{
						switch (op)
						{
								case OpLessOrEqual:
										return (strict ? "<" : "<=");
								case OpLess:
										return "<";
								case OpGreaterOrEqual:
										return (strict ? ">" : ">=");
								case OpGreater:
										return ">";
								case OpEqual:
										VallaraCore.Assert(!strict);
										return "=";
								default:
										throw new VallaraException("bad operator: " + op);
						}
				}

				/// <summary>
				/// Expands a tuple comparison into OR-ed groups. For (A,B)&gt;=(1,2) it gives "(A=1
				/// AND B&gt;=2) OR (A&gt;1)". Each group fixes the earlier columns as equal and
				/// compares the last one. Columns before the last use strict operators.
				/// </summary>
				private static string _getSqlPositionPredicate(VallaraCache cache, VallaraProperty[] properties, PrinoraSqlDialect dialect, object[] vals, int[] op, string tableAlias)
				{
						string[] colnames = new string[vals.Length];
						string[] sqlvals = new string[vals.Length];
						string prefix = null;
						if (tableAlias != null)
								prefix = tableAlias + ".";
						for (int i = 0; i < vals.Length; ++i)
						{
								P prop = properties[i];
								colnames[i] = dialect.BracketName(prefix == null ? prop.ColumnName : prefix + prop.ColumnName);
								if (vals[i] == VallaraIndex.OutOfUpperBound || vals[i] == VallaraIndex.OutOfLowerBound)
										sqlvals[i] = (string)vals[i];
								else
								{
										sqlvals[i] = prop.FormatSqlValue(dialect, vals[i]);
										// Oracle treats an empty string literal as NULL, so it is
										// compared as NULL.
										if (sqlvals[i].Equals("''") && dialect is VallaraOracleDialect)
										{
												sqlvals[i] = "NULL";
										}
								}
						}

						StringBuilder pred = new StringBuilder();
						int currentOp = 0;
						for (int i = 0; i < vals.Length; ++i)
						{
								if (i != 0)
										pred.Append(" OR ");
								pred.Append("(");

								for (int j = 0; j < vals.Length - i; ++j)
								{
										currentOp = (j < vals.Length - i - 1 ? OpEqual : op[j]);

										if (j != 0)
												pred.Append(" AND ");

										if (vals[j] == VallaraIndex.OutOfUpperBound || vals[j] == VallaraIndex.OutOfLowerBound)
										{
												pred.Append(_outOfBoundTest(vals[j], currentOp));
										}
										else if (sqlvals[j].Equals("null", StringComparison.InvariantCultureIgnoreCase))
										{
												if (j == vals.Length - 1)
												{
														pred.Append(_nullTest(colnames[j], currentOp, false));
												}
												else
												{
														String val = _nullTest(colnames[j], currentOp, (currentOp == OpEqual ? false : true));
														pred.Append(val);
												}
										}
										else
										{
												StringBuilder currentPred = new StringBuilder();
												currentPred.Append(colnames[j]);
												if (j == vals.Length - 1)
												{
														currentPred.Append(_getOpString(currentOp, false));
												}
												else
												{
														if (currentOp == OpEqual)
																currentPred.Append("=");
														else
																currentPred.Append(_getOpString(currentOp, true));
												}
												currentPred.Append(sqlvals[j]);
												pred.Append(currentPred.ToString());
										}
								}

								pred.Append(")");

								// An equality on column i means the looser groups after it would
								// widen the match, so the expansion stops. For example, ops [=,
								// >=] give only "(A=1 AND B>=2)".
								if (op[i] == OpEqual)
								{
										break;
								}
						}

						return pred.ToString();
				}

				#endregion
		}
}
