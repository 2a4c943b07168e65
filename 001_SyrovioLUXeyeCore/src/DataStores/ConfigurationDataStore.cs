/*
 * Stores Configuration rows, which it looks up by Name rather than by primary key, and keeps
 * per-EsmxType lists of preset configurations in memory. The preset lists are built on first
 * request and reused afterwards. Base-class writes, and the InsertAsync override, go through
 * CreatePersistableAdapter, so SQLite receives a new Configuration instance rather than the
 * caller's. Database reads await the base class's EnsureTableCreated task before querying.
 */
namespace Syrovio.LUXeye.Core.DataStores
{
    #region Usings
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using global::Syrovio.LUXeye.Core.Contracts;
    using global::Syrovio.LUXeye.Core.Models.Device;
    using global::Syrovio.LUXeye.Core.Models.Device.Configuration;

    using EsmxType = global::Syrovio.LUXeye.Core.Models.Device.EsmxType; 
    #endregion

    public class ConfigurationDataStore : DataStoreBase<Configuration>, IConfigurationDataStore
    {
        #region Properties
        /// <summary>
        /// Holds one preset list per EsmxType. The shown code only ever adds entries, so a type's
        /// list is created once and then reused.
        /// </summary>
        protected readonly IDictionary<EsmxType, IReadOnlyList<Configuration>> PresetConfigurations;
        #endregion

        #region Constructors

        public ConfigurationDataStore(IConnectionProvider connectionProvider)
            : base(connectionProvider)
        {
            // Initializing the Dictionary for the Preset Configurations
            PresetConfigurations = new Dictionary<EsmxType, IReadOnlyList<Configuration>>();
        }

        #endregion

        #region Public Methods
        public override async Task<bool> ExistsAsync(Configuration entity)
        {
            // Existence is decided by Name, not Id, so a second configuration with an existing
            // Name counts as already existing.
            return await LoadAsync(entity.Name) != null;
        }

        public override async Task<Configuration> LoadAsync(object someKey)
        {
            await EnsureTableCreated;
            // Returns the first row whose Name equals the key, or null when none does; ExistsAsync
            // relies on that null.
            return await this.Connection.FindAsync<Configuration>(c => c.Name.Equals(someKey));
        }

        /// <summary>
        /// The row is written through a copy; its new key goes back to the caller's instance, so
        /// a later update of that instance finds the row.
        /// </summary>
        public override async Task InsertAsync(Configuration entity)
        {
            var persistable = this.CreatePersistableAdapter(entity);
            await this.EnsureTableCreated;
            await this.Connection.InsertAsync(persistable);
            entity.Id = persistable.Id;
        }

        public IReadOnlyList<Configuration> GetPresetConfigurations(EsmxType type)
        {
            // The first request for a type builds its presets; later requests return that same
            // list instance, so every caller shares the same Configuration objects.
            if (!PresetConfigurations.ContainsKey(type))
            {
                this.CreatePresets(type);
            }

            return PresetConfigurations[type];
        }

        private void CreatePresets(EsmxType type)
        {
            // Six presets in a fixed order, one per profile, all for the requested type.
            PresetConfigurations[type] = new List<Configuration>
                                         {
                                             new Configuration(ProfileType.SingleOffice, type),
                                             new Configuration(ProfileType.Corridors, type),
                                             new Configuration(ProfileType.Stairs, type),
                                             new Configuration(ProfileType.MeetingRoom, type),
                                             new Configuration(ProfileType.OpenPlanOffice, type),
                                             new Configuration(ProfileType.Toilet, type)
                                         };
        }

        public Configuration GetPresetConfiguration(string name, EsmxType type)
        {
            // Builds the presets if needed, then matches Name with case-sensitive string equality;
            // returns null when no preset has that name.
            return this.GetPresetConfigurations(type).FirstOrDefault(configuration => configuration.Name == name);
        }

        #endregion

        #region Protected Methods
        protected override Configuration CreatePersistableAdapter(Configuration entity)
        {
            // Hands the base write methods a new instance built from the entity instead of the
            // caller's own object.
            return new Configuration(entity);
        }
        #endregion
    }
}
