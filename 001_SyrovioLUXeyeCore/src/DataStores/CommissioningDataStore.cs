namespace Syrovio.LUXeye.Core.DataStores
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    using MvvmCross.Platform;

    using global::Syrovio.LUXeye.Core.Contracts;
    using global::Syrovio.LUXeye.Core.Models.App;
    using global::Syrovio.LUXeye.Core.Models.Device;

    public class CommissioningDataStore : DataStoreBase<Commissioning>, ICommissioningDataStore
    {
        #region Constructors

        public CommissioningDataStore(IConnectionProvider connectionProvider)
            : base(connectionProvider)
        {
        }
        #endregion

        #region Public Methods

        public override async Task<bool> ExistsAsync(Commissioning entity)
        {
            return await LoadAsync(entity.Id) != null;
        }

        /// <summary>
        ///     Count all commissionings which matching the filter
        /// </summary>
        /// <param name="filter">
        ///     The filter.
        /// </param>
        /// <returns>
        ///     The <see cref="Task" />.
        /// </returns>
        public Task<int> CountFilteredCommissioningsAsync(Filter filter)
        {
            // With no filter set, this skips building a query and counts the whole table.
            if (!filter.IsSet)
            {
                return this.CountAllAsync();
            }

            var query = this.BuildQuery(filter, QueryType.Count);

            Mvx.Trace(query.Item1);

            return this.Connection.ExecuteScalarAsync<int>(query.Item1, query.Item2);
        }

        /// <summary>
        /// Loads the filtered commissionings.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public Task<List<Commissioning>> LoadFilteredCommissioningsAsync(Filter filter)
        {
            // With no filter set, this returns every commissioning without building a query.
            if (!filter.IsSet)
            {
                return this.LoadAllAsync();
            }

            var query = this.BuildQuery(filter, QueryType.Load);

            Mvx.Trace(query.Item1);

            return this.Connection.QueryAsync<Commissioning>(query.Item1, query.Item2);
        }

        private Tuple<string, object[]> BuildQuery(Filter filter, QueryType queryType)
        {
            var parameter = new List<object>();

            // These instances exist only so that nameof can produce the column names and result
            // aliases.
            var commissioning = new Commissioning();
            var deviceInfo = new DeviceInfo();
            var countAndDate = new Contracts.FilterCountResult();

            var toCount = "*";

            switch (queryType)
            {
                case QueryType.Count:
                    toCount = "COUNT(*)";
                    break;
                case QueryType.CountAndDate:
                    // The aliases must match the FilterCountResult property names so that
                    // QueryAsync can map the single result row onto it.
                    toCount = $"MIN({nameof(commissioning.LastModified)}) as {nameof(countAndDate.MinDate)}, MAX({nameof(commissioning.LastModified)}) as {nameof(countAndDate.MaxDate)}, COUNT(*) as {nameof(countAndDate.Count)}";
                    break;
                case QueryType.Load:
                    toCount = "*";
                    break;
            }

            // select all which fits the filter
            var stringBuilder =
                new StringBuilder($"SELECT {toCount} FROM {DataStoreEntity.Commissioning}");

            // If there is a list of ProjectIds and no DeviceIds, join the
            // device infos and filter by project; DeviceIds are more specific,
            // so in that case ProjectIds are ignored.
            if (filter.ProjectIds != null && filter.DeviceIds == null)
            {
                stringBuilder.Append(
                    $" INNER JOIN {DataStoreEntity.DeviceInfo} ON {DataStoreEntity.Commissioning}.{nameof(commissioning.DeviceId)} = {DataStoreEntity.DeviceInfo}.{nameof(deviceInfo.Id)} WHERE {nameof(deviceInfo.ProjectId)} IN (?");

                parameter.Add(filter.ProjectIds.First());

                foreach (var projetId in filter.ProjectIds.Skip(1))
                {
                    stringBuilder.Append(", ?");

                    parameter.Add(projetId);
                }

                stringBuilder.Append(")");
            }
            else
            {
                stringBuilder.Append(" WHERE 1=1");
            }

            // If there is a "commissioning type" that the user is looking for,
            // set it in the query
            if (filter.DeviceType.HasValue)
            {
                // The table name is given explicitly because Type is ambiguous once DeviceInfo is
                // joined.
                stringBuilder.Append($" AND {DataStoreEntity.Commissioning}.{nameof(commissioning.Type)} = ?");

                parameter.Add(filter.DeviceType.Value);
            }

            // If the user is filtering by DeviceID, add it to filter
            if (filter.DeviceIds != null && filter.DeviceIds.Any())
            {
                stringBuilder.Append($" AND {nameof(commissioning.DeviceId)} IN (?");

                parameter.Add(filter.DeviceIds.First());

                foreach (var deviceId in filter.DeviceIds.Skip(1))
                {
                    stringBuilder.Append(", ?");

                    parameter.Add(deviceId);
                }

                stringBuilder.Append(")");
            }

            // Get datetime limited commissionings
            // Ignore if we're only loading the date
            if (queryType != QueryType.CountAndDate && filter.PeriodType != PeriodType.All)
            {
                // Limit on the date range
                if (filter.From != null)
                {
                    stringBuilder.Append($" AND {nameof(commissioning.LastModified)}>=? AND {nameof(commissioning.LastModified)}<=?");

                    // The start is truncated to midnight, so the whole first day is included. The
                    // end, when given, is used exactly as passed. A missing end means no upper
                    // limit.
                    parameter.Add(filter.From.Value.Date);

                    var to = filter.To ?? DateTime.MaxValue;

                    parameter.Add(to);
                }
            }

            return Tuple.Create(stringBuilder.ToString(), parameter.ToArray());
        }

        /// <summary>
        /// Counts the filtered commissionings without date asynchronous.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>The result of the async counting</returns>
        public async Task<Contracts.FilterCountResult> CountFilteredCommissioningsWithoutDateAsync(Filter filter)
        {
            var query = this.BuildQuery(filter, QueryType.CountAndDate);

            Mvx.Trace(query.Item1);

            var result =
                await this.Connection.QueryAsync<Contracts.FilterCountResult>(query.Item1, query.Item2);

            // Aggregate queries without GROUP BY always return a single row, so this takes that
            // row.
            return result.FirstOrDefault();
        }
        #endregion

        private enum QueryType
        {
            Load,
            Count,
            CountAndDate
        }
    }
}
