/*
 * Caches the layer field configuration from the web service, one SQLite row per field, and lets
 * callers pick the fields of one object type. A remote load replaces LayerFields, saving rewrites
 * the table, loading reads it back, and Clear empties both.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using FM.Service;

namespace FM.Common.Caching
{
	public class LayerFieldCache : ProgramCacheBase
	{
		public static LayerFieldCache Instance;

		List<LayerFieldMobile> LayerFields = new List<LayerFieldMobile>();

		public LayerFieldCache(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<LayerFieldEntry>();
		}

		protected override void LoadRemoteData()
		{
			WS.S.BeginGetHelpDeskLayerConfiguration(LoadRemoteFailed, r =>
			{
				LayerFields = r;
				FinishedUpdating(true);
			});
		}

		protected override void SaveToCache()
		{
			lock (Database)
			{
				Database.DeleteAll<LayerFieldEntry>();
				Database.InsertAll(LayerFields.Select(x => new LayerFieldEntry { Data = x }));
			}
		}

		protected override bool LoadFromCache()
		{
			lock (Database)
			{
				LayerFields = Database.Table<LayerFieldEntry>().ToList().Select(x => x.Data).ToList();
				return LayerFields.Any();
			}
		}

		public override void Clear()
		{
			LayerFields = new List<LayerFieldMobile>();
			lock (Database)
			{
				Database.DeleteAll<LayerFieldEntry>();
			}
		}

		/// <summary>The layer fields defined for objects of the given type.</summary>
		public List<LayerFieldMobile> GetLayerFields(CyvaNixObjectTypeEnum objectType)
		{
			// Filters the whole list on each call and returns a new list, which is empty when
			// nothing is loaded or no field has that type.
			return LayerFields.Where(x => x.ObjectType == objectType).ToList();
		}
	}

	class LayerFieldEntry : CacheEntry<LayerFieldMobile>
	{
	}
}
