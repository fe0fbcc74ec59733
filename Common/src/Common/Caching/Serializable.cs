/*
 * Stores an object of type T as text in DataSerialized, the column SQLite-net persists. Data is
 * excluded from the table mapping and is deserialized lazily on first read.
 */
using System;
using System.Xml.Linq;
using Calbedex.Shared.Xml;
using SQLite;

namespace Common.Caching
{
	public class Serializable<T> where T : new()
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		T data;

		[Ignore]
		public T Data
		{
			get
			{
				if (data == null)
				{
					Deserialize();
				}
				return data;
			}
			// Setting Data serializes at once. Later changes inside the object are not stored
			// until ResetSerialized is called.
			set
			{
				data = value;
				Serialize();
			}
		}

		public string DataSerialized { get; set; }

		/// <summary>Should be called after data is modified in any way</summary>
		public void ResetSerialized() => Serialize();

		void Serialize()
		{
			if (data == null)
			{
				DataSerialized = null;
				return;
			}

			var serialized = new Serializer().Serialize(data);
			DataSerialized = serialized.ToString();
		}

		void Deserialize()
		{
			if (string.IsNullOrEmpty(DataSerialized))
			{
				data = default(T);
				return;
			}

			data = new Serializer().Deserialize<T>(XElement.Parse(DataSerialized));
		}
	}
}
