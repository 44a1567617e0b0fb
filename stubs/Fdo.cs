// Stand-in for the FDO data-access API (OSGeo.FDO.*) and its SDF, SQLite and Shape providers,
// which no package registry serves. Every store is an SQLite file, reached through
// Microsoft.Data.Sqlite: a feature class is a table, a data property a column, the geometric
// property a BLOB column holding FDO's binary geometry format (FGF). Only what CFdoDienste calls.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.DataStore;
using OSGeo.FDO.Commands.Feature;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Expression;
using OSGeo.FDO.Schema;

namespace OSGeo.FDO.ClientServices
{
	public class Provider
	{
		public string Name { get; internal set; }
	}

	public class ProviderCollection : List<Provider>
	{
	}

	public interface IProviderRegistry
	{
		ProviderCollection GetProviders();
	}

	public interface IConnectionManager
	{
		IConnection CreateConnection(string providerName);
	}

	public static class FeatureAccessManager
	{
		// One provider each for SDF, SQLite and Shape; all keep their stores in SQLite.
		private static readonly string[] ProviderNamen = { "Stub.SDF.1", "Stub.SQLite.1", "Stub.SHP.1" };

		/// <summary>
		/// Lists three fixed names, unlike FDO, whose registry lists the providers installed on the
		/// machine.
		/// </summary>
		private class Registry : IProviderRegistry, IConnectionManager
		{
			public ProviderCollection GetProviders()
			{
				ProviderCollection providers = new ProviderCollection();
				providers.AddRange(ProviderNamen.Select(name => new Provider { Name = name }));
				return providers;
			}

			public IConnection CreateConnection(string providerName)
			{
				if (!ProviderNamen.Contains(providerName))
					throw new ArgumentException($"Provider {providerName} ist nicht registriert");
				return new SqliteVerbindung();
			}
		}

		public static IProviderRegistry GetProviderRegistry() => new Registry();

		public static IConnectionManager GetConnectionManager() => new Registry();
	}

	internal class SqliteVerbindung : IConnection
	{
		// A Shape connection names a folder; its feature classes are kept in this file inside it.
		internal const string ShapeDatei = "Shape.sqlite";

		internal SqliteConnection m_Sqlite;

		public string ConnectionString { get; set; }

		public void Open()
		{
			DbConnectionStringBuilder angaben = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
			SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder { Pooling = false };
			if (angaben.TryGetValue("DefaultFileLocation", out object ordner))
			{
				sqlite.DataSource = Path.Combine((string)ordner, ShapeDatei);
				sqlite.Mode = SqliteOpenMode.ReadWriteCreate;
			}
			else
			{
				sqlite.DataSource = (string)angaben["File"];
				bool nurLesen = angaben.TryGetValue("ReadOnly", out object ro) && string.Equals((string)ro, "TRUE", StringComparison.OrdinalIgnoreCase);
				sqlite.Mode = nurLesen ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWrite;
			}
			// Neither mode makes a missing folder, and ReadWrite and ReadOnly need the file to exist.
			m_Sqlite = new SqliteConnection(sqlite.ToString());
			m_Sqlite.Open();
		}

		public void Close()
		{
			m_Sqlite?.Close();
		}

		/// <summary>
		/// Only create data store, apply schema and insert are offered. Every other type throws
		/// NotSupportedException, whereas FDO's providers support further commands such as select
		/// and delete.
		/// </summary>
		public ICommand CreateCommand(CommandType type)
		{
			switch (type)
			{
			case CommandType.CommandType_CreateDataStore:
				return new DatenspeicherAnlegen();
			case CommandType.CommandType_ApplySchema:
				return new SchemaAnwenden(this);
			case CommandType.CommandType_Insert:
				return new Einfuegen(this);
			}
			throw new NotSupportedException(type.ToString());
		}

		internal void Ausfuehren(string sql, IList<object> werte)
		{
			using SqliteCommand befehl = m_Sqlite.CreateCommand();
			befehl.CommandText = sql;
			for (int i = 0; i < werte.Count; i++)
				befehl.Parameters.AddWithValue($"$p{i}", werte[i] ?? DBNull.Value);
			befehl.ExecuteNonQuery();
		}
	}

	internal class DatenspeicherAnlegen : ICreateDataStore, IDataStorePropertyDictionary
	{
		private readonly Dictionary<string, string> m_Eigenschaften = new Dictionary<string, string>();

		public IDataStorePropertyDictionary DataStoreProperties => this;

		public void SetProperty(string name, string value) => m_Eigenschaften[name] = value;

		// An empty file is an empty SQLite database.
		public void Execute() => File.Create(m_Eigenschaften["File"]).Close();
	}

	internal class SchemaAnwenden : IApplySchema
	{
		private readonly SqliteVerbindung m_Verbindung;

		public SchemaAnwenden(SqliteVerbindung verbindung)
		{
			m_Verbindung = verbindung;
		}

		public FeatureSchema FeatureSchema { get; set; }

		public void Execute()
		{
			foreach (FeatureClass klasse in FeatureSchema.Classes)
			{
				List<string> spalten = klasse.Properties.Select(p => p is DataPropertyDefinition d
					? $"\"{d.Name}\" {(d.DataType == DataType.DataType_Double ? "REAL" : "TEXT")}{(d.Nullable ? "" : " NOT NULL")}"
					: $"\"{p.Name}\" BLOB").ToList();
				if (klasse.IdentityProperties.Count > 0)
					spalten.Add($"PRIMARY KEY ({string.Join(", ", klasse.IdentityProperties.Select(p => $"\"{p.Name}\""))})");
				m_Verbindung.Ausfuehren($"CREATE TABLE IF NOT EXISTS \"{klasse.Name}\" ({string.Join(", ", spalten)})", Array.Empty<object>());
			}
		}
	}

	internal class Einfuegen : IInsert
	{
		private readonly SqliteVerbindung m_Verbindung;
		private string m_Klasse;

		public Einfuegen(SqliteVerbindung verbindung)
		{
			m_Verbindung = verbindung;
		}

		public PropertyValueCollection PropertyValues { get; } = new PropertyValueCollection();

		public List<ParameterValueCollection> BatchParameterValues { get; } = new List<ParameterValueCollection>();

		public void SetFeatureClassName(string name) => m_Klasse = name;

		public IFeatureReader Execute()
		{
			string spalten = string.Join(", ", PropertyValues.Select(p => $"\"{p.Name.Text}\""));
			string platzhalter = string.Join(", ", PropertyValues.Select((p, i) => $"$p{i}"));
			string sql = $"INSERT INTO \"{m_Klasse}\" ({spalten}) VALUES ({platzhalter})";
			// One row for each parameter set of the batch; without a batch, one row of the values.
			List<ParameterValueCollection> saetze = BatchParameterValues.Count > 0
				? BatchParameterValues
				: new List<ParameterValueCollection> { new ParameterValueCollection() };
			foreach (ParameterValueCollection satz in saetze)
				m_Verbindung.Ausfuehren(sql, PropertyValues.Select(p => p.Value.Wert(satz)).ToList());
			// The returned reader holds no features and its Close does nothing, unlike FDO, whose
			// insert returns a reader over the inserted features.
			return new Leser();
		}

		private class Leser : IFeatureReader
		{
			public void Close()
			{
			}
		}
	}
}

namespace OSGeo.FDO.Connections
{
	public interface IConnection
	{
		string ConnectionString { get; set; }
		void Open();
		void Close();
		ICommand CreateCommand(CommandType type);
	}
}

namespace OSGeo.FDO.Commands
{
	public enum CommandType
	{
		CommandType_Insert,
		CommandType_ApplySchema,
		CommandType_CreateDataStore
	}

	public interface ICommand
	{
	}

	public class PropertyValue
	{
		public Identifier Name { get; set; }
		public ValueExpression Value { get; set; }
	}

	public class PropertyValueCollection : List<PropertyValue>
	{
	}

	public class ParameterValue
	{
		public ParameterValue(string name, ValueExpression value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; }
		public ValueExpression Value { get; }
	}

	public class ParameterValueCollection : List<ParameterValue>
	{
	}
}

namespace OSGeo.FDO.Commands.DataStore
{
	public interface IDataStorePropertyDictionary
	{
		void SetProperty(string name, string value);
	}

	public interface ICreateDataStore : ICommand
	{
		IDataStorePropertyDictionary DataStoreProperties { get; }
		void Execute();
	}
}

namespace OSGeo.FDO.Commands.Schema
{
	public interface IApplySchema : ICommand
	{
		FeatureSchema FeatureSchema { get; set; }
		void Execute();
	}
}

namespace OSGeo.FDO.Commands.Feature
{
	public interface IFeatureReader
	{
		void Close();
	}

	public interface IInsert : ICommand
	{
		PropertyValueCollection PropertyValues { get; }
		List<ParameterValueCollection> BatchParameterValues { get; }
		void SetFeatureClassName(string name);
		IFeatureReader Execute();
	}
}

namespace OSGeo.FDO.Expression
{
	public class Identifier
	{
		public Identifier(string text)
		{
			Text = text;
		}

		public string Text { get; }
	}

	public abstract class ValueExpression
	{
		// The value that is stored, taking a parameter's value from the given parameter set.
		internal abstract object Wert(ParameterValueCollection satz);
	}

	public class Parameter : ValueExpression
	{
		public Parameter(string name)
		{
			Name = name;
		}

		public string Name { get; }

		internal override object Wert(ParameterValueCollection satz)
		{
			ParameterValue wert = satz.FirstOrDefault(p => p.Name == Name)
				?? throw new InvalidOperationException($"Parameter {Name} hat keinen Wert");
			return wert.Value.Wert(satz);
		}
	}

	public class DataValue : ValueExpression
	{
		private readonly object m_Wert;

		public DataValue(string value)
		{
			m_Wert = value;
		}

		public DataValue(double value, DataType type)
		{
			m_Wert = value;
		}

		internal override object Wert(ParameterValueCollection satz) => m_Wert;
	}

	public class StringValue : DataValue
	{
		public StringValue(string value) : base(value)
		{
		}
	}

	public class DoubleValue : DataValue
	{
		public DoubleValue(double value) : base(value, DataType.DataType_Double)
		{
		}
	}

	public class GeometryValue : ValueExpression
	{
		private readonly byte[] m_Fgf;

		public GeometryValue(byte[] fgf)
		{
			m_Fgf = fgf;
		}

		internal override object Wert(ParameterValueCollection satz) => m_Fgf;
	}
}

namespace OSGeo.FDO.Schema
{
	public enum DataType
	{
		DataType_String,
		DataType_Double
	}

	public abstract class PropertyDefinition
	{
		/// <summary>
		/// The description is dropped, so unlike FDO's schema elements it cannot be read back. The
		/// same holds for FeatureClass.
		/// </summary>
		protected PropertyDefinition(string name, string description)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public class DataPropertyDefinition : PropertyDefinition
	{
		public DataPropertyDefinition(string name, string description) : base(name, description)
		{
		}

		public DataType DataType { get; set; }
		public int Length { get; set; }
		public bool Nullable { get; set; }
	}

	public class GeometricPropertyDefinition : PropertyDefinition
	{
		public GeometricPropertyDefinition(string name, string description) : base(name, description)
		{
		}

		public int GeometryTypes { get; set; }
		public bool HasElevation { get; set; }
	}

	public class FeatureClass
	{
		public FeatureClass(string name, string description)
		{
			Name = name;
		}

		public string Name { get; }
		public bool IsAbstract { get; set; }
		public GeometricPropertyDefinition GeometryProperty { get; set; }
		public List<PropertyDefinition> Properties { get; } = new List<PropertyDefinition>();
		public List<DataPropertyDefinition> IdentityProperties { get; } = new List<DataPropertyDefinition>();
	}

	public class FeatureSchema
	{
		/// <summary>
		/// Both name and description are ignored, unlike FDO's FeatureSchema, which keeps them.
		/// Only Classes reaches the store.
		/// </summary>
		public FeatureSchema(string name, string description)
		{
		}

		public List<FeatureClass> Classes { get; } = new List<FeatureClass>();
	}
}

namespace OSGeo.FDO.Geometry
{
	public interface IGeometry
	{
	}

	public interface IPoint : IGeometry
	{
	}

	public interface ILineString : IGeometry
	{
	}

	public interface IPolygon : IGeometry
	{
	}

	public interface ILinearRing
	{
	}

	public interface IDirectPosition
	{
		double X { get; }
		double Y { get; }
	}

	/// <summary>
	/// Builds XY geometries and encodes them in FGF: little-endian int32 type (1 point,
	/// 2 line string, 3 polygon) and dimensionality (0 = XY), then for a line string the point
	/// count, for a polygon the ring count and each ring's point count, each before its doubles.
	/// </summary>
	public class FgfGeometryFactory
	{
		private class Geometrie : IPoint, ILineString, IPolygon
		{
			public byte[] Fgf;
		}

		private class Ring : ILinearRing
		{
			public double[] Ordinaten;
		}

		private class Position : IDirectPosition
		{
			public double X { get; set; }
			public double Y { get; set; }
		}

		public IDirectPosition CreatePositionXY(double x, double y) => new Position { X = x, Y = y };

		public IPoint CreatePoint(IDirectPosition position) => CreatePoint(0, new[] { position.X, position.Y });

		/// <summary>
		/// Always writes exactly two ordinates and stores the dimensionality unchanged. In FDO, a
		/// dimensionality other than XY (0) adds Z and/or M ordinates to each position.
		/// </summary>
		public IPoint CreatePoint(int dimensionality, double[] ordinates) =>
			Kodieren(1, dimensionality, w => Ordinaten(w, ordinates, 2));

		public ILineString CreateLineString(int dimensionality, int numOrdinates, double[] ordinates) =>
			Kodieren(2, dimensionality, w => Punktfolge(w, ordinates, numOrdinates));

		public ILinearRing CreateLinearRing(int dimensionality, int numOrdinates, double[] ordinates) =>
			new Ring { Ordinaten = ordinates.Take(numOrdinates).ToArray() };

		public IPolygon CreatePolygon(ILinearRing exteriorRing, IEnumerable<ILinearRing> interiorRings)
		{
			List<Ring> ringe = new[] { exteriorRing }.Concat(interiorRings ?? Enumerable.Empty<ILinearRing>()).Cast<Ring>().ToList();
			// The dimensionality is fixed at 0 whatever the rings were built with, unlike FDO,
			// which takes it from the rings.
			return Kodieren(3, 0, w =>
			{
				w.Write(ringe.Count);
				foreach (Ring ring in ringe)
					Punktfolge(w, ring.Ordinaten, ring.Ordinaten.Length);
			});
		}

		public byte[] GetFgf(IGeometry geometry) => ((Geometrie)geometry).Fgf;

		private static Geometrie Kodieren(int typ, int dimensionality, Action<BinaryWriter> rest)
		{
			MemoryStream puffer = new MemoryStream();
			using (BinaryWriter w = new BinaryWriter(puffer))
			{
				w.Write(typ);
				w.Write(dimensionality);
				rest(w);
			}
			return new Geometrie { Fgf = puffer.ToArray() };
		}

		// XY: two ordinates a point.
		private static void Punktfolge(BinaryWriter w, double[] ordinates, int numOrdinates)
		{
			w.Write(numOrdinates / 2);
			Ordinaten(w, ordinates, numOrdinates);
		}

		private static void Ordinaten(BinaryWriter w, double[] ordinates, int anzahl)
		{
			for (int i = 0; i < anzahl; i++)
				w.Write(ordinates[i]);
		}
	}
}
