/*
 * Writes map features into FDO data stores: an SDF or SQLite file, or a folder of shapefiles. The
 * constructor looks up the installed provider's full name for the chosen kind. A caller then
 * creates or opens a store and creates the in-memory schema, then calls the Schreibe methods. Each
 * Schreibe method first makes sure its feature class exists in the shared schema and then runs an
 * insert command. The connection, schema, set of known class names and element counter are fields
 * shared by all methods. Most methods report failure by returning false or 0 and leave the text in
 * m_ErrAus, while the constructor and GibProviderName throw.
 */
using System;
using System.Collections;
using OSGeo.FDO;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Geometry;
using OSGeo.FDO.Schema;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.DataStore;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Commands.Feature;
using OSGeo.FDO.Expression;
using OSGeo.FDO.ClientServices;
using System.Text.RegularExpressions;
using System.Collections.Generic;

/// <summary>
/// Holds at most one open connection at a time in m_Connection; Dispose closes it.
/// </summary>
public class CFdoDienste : IDisposable
{
	/// <summary>
	/// Kind of store; the constructor maps each value to a provider short name and a schema name.
	/// </summary>
	public enum eFdoProvider
	{
		SDF = 0,
		SQLite,
		Shape
	}

	private eFdoProvider m_FdoProvider;
	/// <summary>
	/// Short name that GibProviderName looks for between two dots in the installed provider names.
	/// </summary>
	private string m_ProviderKürzel;
	private string m_ProviderName;
	private string m_SchemaName;
	private string m_SDFPfad;
	private FeatureSchema m_Schema;
	private FeatureClass m_FeatureClass;
	private FgfGeometryFactory m_FgfGeometryFactory;
	/// <summary>
	/// Used only as a set of feature class names already handled on this instance; every value
	/// stored is null. The SDF and shapefile class builders both use it, so a name added by either
	/// counts for both.
	/// </summary>
	private Hashtable m_MapFeatureKlassen;
	/// <summary>
	/// Set by the connect methods; VerbindungSchliessen closes it and sets it back to null.
	/// </summary>
	public IConnection m_Connection;
	/// <summary>
	/// Text of the last error. Methods set it and then return false or 0, and nothing clears it
	/// after a later success.
	/// </summary>
	public string m_ErrAus;
	/// <summary>
	/// Source of generated element numbers in PropertiesEintragen; it starts at 0 and only ever
	/// increases.
	/// </summary>
	public int m_ENum;

	public CFdoDienste(eFdoProvider FdoProviderEin)
	{
		switch (FdoProviderEin)
		{
		case eFdoProvider.SDF:
			m_ProviderKürzel = "SDF";
			m_SchemaName = "COSVega";
			break;
		case eFdoProvider.SQLite:
			m_ProviderKürzel = "SQLite";
			m_SchemaName = "Default";
			break;
		case eFdoProvider.Shape:
			m_SchemaName = "Default";
			m_ProviderKürzel = "SHP";
			break;
		}

		// GibProviderName reads m_ProviderKürzel, so the switch above must run first. It throws
		// ApplicationException if the registry cannot be read or no provider matches.
		m_ProviderName = GibProviderName();
		m_Connection = null;
		m_FgfGeometryFactory = new FgfGeometryFactory();
		m_MapFeatureKlassen = new Hashtable();
		m_ENum = 0;
	}

    /// <summary>
    /// Scans every registered provider and keeps the matching name that sorts last. The pattern
    /// needs the short name between dots, case-insensitive, so for SHP a name like A.shp.B matches
    /// but A.SHPX.B does not.
    /// </summary>
    public string GibProviderName()
	{
		string providerName = null;

		try
		{
			IProviderRegistry providerRegistry = null;
		    ProviderCollection providerCollection = null;
		    string pattern = @"\." + this.m_ProviderKürzel + @"\.";
			providerRegistry = FeatureAccessManager.GetProviderRegistry();
			providerCollection = providerRegistry.GetProviders();
			foreach (Provider provider in providerCollection)
			{
				string name = provider.Name;
				if (Regex.IsMatch(name, pattern, RegexOptions.IgnoreCase))
				{
					// string.Compare ranks null below any string, so the first match always
					// replaces the initial null; later matches replace it only if they sort after
					// the current one.
					if (string.Compare(name, providerName) > 0)
					{
						providerName = name;
					}
				}
			}
		}
		catch (Exception ex)
		{
            // Any registry failure is rethrown keeping only its message.
            throw new ApplicationException(ex.Message);
		}
		if (string.IsNullOrEmpty(providerName))
		{
            throw new ApplicationException("kein geeigneter Provider installiert!");
		}
		return providerName;
	}

	/// <summary>
	/// Standard dispose pattern: the connection is closed only on an explicit Dispose, since no
	/// finalizer calls this with false.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			VerbindungSchliessen();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Creates a new, empty data store at the path, then reopens it read-write and starts the
	/// schema. Returns 1 on success and 0 on failure, with the reason in m_ErrAus.
	/// </summary>
	public int SDFErzeugen(string SDFPfadEin)
	{
		IConnection connection = null;
		try
		{
			IConnectionManager connectionManager = FeatureAccessManager.GetConnectionManager();
			// Any existing file is removed so the store starts empty; File.Delete does not throw
			// when the file is absent.
			System.IO.File.Delete(SDFPfadEin);
			connection = connectionManager.CreateConnection(m_ProviderName);
			ICreateDataStore createDataStore = (ICreateDataStore)connection.CreateCommand(CommandType.CommandType_CreateDataStore);
			createDataStore.DataStoreProperties.SetProperty("File", SDFPfadEin);
			createDataStore.Execute();
			// This connection only creates the store; it is closed, and VerbindungHerstellen below
			// opens a new one that the later writes use.
			connection.Close();
		}
		catch (Exception ex)
		{
			connection?.Close();
			m_ErrAus = $"Fehler beim Löschen von {SDFPfadEin}\n{ex}";
			return 0;
		}
		if (!VerbindungHerstellen(SDFPfadEin, fgReadOnly: false))
		{
			return 0;
		}
		// Sets m_Schema, which FeatureKlasseErzeugen needs before it can add any class.
		SchemaErzeugen();
		return 1;
	}

	/// <summary>
	/// Opens the file as m_Connection, read-only or read-write as requested. The path is stored in
	/// m_SDFPfad only after Open succeeds.
	/// </summary>
	public bool VerbindungHerstellen(string SDFPfad, bool fgReadOnly)
	{

		try
		{
			IConnectionManager connectionManager = FeatureAccessManager.GetConnectionManager();
			// m_Connection is replaced before Open, so after a failed Open it holds the connection
			// that did not open.
			m_Connection = connectionManager.CreateConnection(m_ProviderName);
			m_Connection.ConnectionString = fgReadOnly ? $"File={SDFPfad};ReadOnly=TRUE" : $"File={SDFPfad};ReadOnly=FALSE";
			m_Connection.Open();
		}
		catch (Exception ex)
		{
			m_ErrAus = $"Fehler beim Öffnen von {SDFPfad}\n{ex}";
			return false;
		}
		m_SDFPfad = SDFPfad;
		return true;
	}

	/// <summary>
	/// Every exception is swallowed, including the one raised when m_Connection is already null, so
	/// a second call returns quietly.
	/// </summary>
	public void VerbindungSchliessen()
	{
		try
		{
			m_Connection.Close();
			m_Connection = null;
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Starts a new in-memory schema named COSVega. Nothing reaches the store until
	/// FeatureKlasseErzeugen applies it. A second call replaces the schema object, but
	/// m_MapFeatureKlassen keeps the names added earlier.
	/// </summary>
	public bool SchemaErzeugen()
	{
		try
		{
			IApplySchema applySchema = (IApplySchema)m_Connection.CreateCommand(CommandType.CommandType_ApplySchema);
			m_Schema = new FeatureSchema("COSVega", "Ausspielung aus COSVega");
		}
		catch (Exception ex)
		{
			m_ErrAus = $"Fehler beim Erzeugen des Schemas\n{ex}";
			return false;
		}
		return true;
	}

	/// <summary>
	/// Ensures a feature class of this name exists in the store and returns true if it does. It
	/// needs an open m_Connection and a schema from SchemaErzeugen. A name seen before returns true
	/// at once, without touching the store.
	/// </summary>
	public bool FeatureKlasseErzeugen(string Name)
	{
		// The name is recorded before the class is built, and forgotten again if that fails, so a
		// later call for that name tries again.
		if (!m_MapFeatureKlassen.ContainsKey(Name))
		{
			m_MapFeatureKlassen.Add(Name, null);
            FeatureClass featureClass = null;
			GeometricPropertyDefinition geometricPropertyDefinition;
			IApplySchema applySchema;
			try
			{
				applySchema = (IApplySchema)m_Connection.CreateCommand(CommandType.CommandType_ApplySchema);
				featureClass = new FeatureClass(Name, "");
				// m_FeatureClass always refers to the class built last.
				m_FeatureClass = featureClass;
				featureClass.IsAbstract = false;
				geometricPropertyDefinition = new GeometricPropertyDefinition("Geometrie", "Geometrie");
				geometricPropertyDefinition.GeometryTypes = 7;
				geometricPropertyDefinition.HasElevation = false;
				featureClass.Properties.Add(geometricPropertyDefinition);
				// The Schreibe methods fill this geometry property under the name Geometrie.
				m_FeatureClass.GeometryProperty = geometricPropertyDefinition;
				PropertiesAllgemeinErzeugen(m_FeatureClass);
				// The whole shared schema, holding every class added so far, is applied each time.
				m_Schema.Classes.Add(featureClass);
				applySchema.FeatureSchema = m_Schema;
				applySchema.Execute();
			}
			catch (Exception ex)
			{
				// The failed class leaves the schema, so later applies go without it.
				m_MapFeatureKlassen.Remove(Name);
				m_Schema?.Classes.Remove(featureClass);
				m_ErrAus = $"Fehler beim Erzeugen der FeatureKlasse {Name}\n{ex}";
				return false;
			}
			return true;
		}

        return true;
	}

	/// <summary>
	/// Adds one data column to the class, with the given type, length and nullability. Failures go
	/// to m_ErrAus and return false instead of throwing.
	/// </summary>
	public bool PropertyErzeugen(FeatureClass pClass, string aName, string aDesc, DataType aType, int aLength, bool aNullable)
	{
		try
		{
			DataPropertyDefinition dataPropertyDefinition = new DataPropertyDefinition(aName, aDesc);
			dataPropertyDefinition.DataType = aType;
			dataPropertyDefinition.Length = aLength;
			dataPropertyDefinition.Nullable = aNullable;
			pClass.Properties.Add(dataPropertyDefinition);
			// Only a property named exactly ENum becomes the identity. The shapefile column set
			// has no ENum, so shapefile classes get no identity property here.
			if (aName == "ENum")
			{
				pClass.IdentityProperties.Add(dataPropertyDefinition);
			}
		}
		catch (Exception ex)
		{
			m_ErrAus = $"Fehler beim PropertyErzeugen\n{ex}";
			return false;
		}
		return true;
	}

	/// <summary>
	/// Adds a value entry named Name with no value yet and returns it, so the caller can set Value
	/// afterwards.
	/// </summary>
	public PropertyValue PropertyEintragen(PropertyValueCollection PropCol, string Name)
	{
		PropertyValue propertyValue = new PropertyValue();
		propertyValue.Name = new Identifier(Name);
		PropCol.Add(propertyValue);
		return propertyValue;
	}

	/// <summary>
	/// Gives every SDF/SQLite class the same 16 columns: nine strings of length 500, then three
	/// doubles, then four more strings. Only ENum and Thema are non-nullable. Each PropertyErzeugen
	/// call reports its own failure in m_ErrAus; this method returns false only if one of them
	/// throws.
	/// </summary>
	public bool PropertiesAllgemeinErzeugen(FeatureClass pFeatureClass)
	{
        try
        {
            PropertyErzeugen(pFeatureClass, "ENum", "Elementnummer", DataType.DataType_String, 500, aNullable: false);
            PropertyErzeugen(pFeatureClass, "Thema", "Thema", DataType.DataType_String, 500, aNullable: false);
            PropertyErzeugen(pFeatureClass, "Tooltip", "Tooltip", DataType.DataType_String, 500, aNullable: true);
            PropertyErzeugen(pFeatureClass, "TooltipDyn", "dynamischer Tooltip", DataType.DataType_String, 500, aNullable: true);
            PropertyErzeugen(pFeatureClass, "URL", "URL", DataType.DataType_String, 500, aNullable: true);
            PropertyErzeugen(pFeatureClass, "Aktion_Doppelklick", "Aktion bei Doppelklick", DataType.DataType_String, 500, aNullable: true);
            PropertyErzeugen(pFeatureClass, "DokuVwg", "Verweis auf Dokumentenverwaltung", DataType.DataType_String, 500, aNullable: true);
            PropertyErzeugen(pFeatureClass, "ObjektBezeichner", "ObjektBezeichner", DataType.DataType_String, 500, aNullable: true);
            PropertyErzeugen(pFeatureClass, "ParaString", "Parameterstring", DataType.DataType_String, 500, aNullable: true);
            PropertyErzeugen(pFeatureClass, "D1", "reele Zahl", DataType.DataType_Double, 0, aNullable: true);
            PropertyErzeugen(pFeatureClass, "D2", "reele Zahl", DataType.DataType_Double, 0, aNullable: true);
            PropertyErzeugen(pFeatureClass, "D3", "reele Zahl", DataType.DataType_Double, 0, aNullable: true);
            PropertyErzeugen(pFeatureClass, "T1", "", DataType.DataType_String, 500, aNullable: true);
            PropertyErzeugen(pFeatureClass, "T2", "", DataType.DataType_String, 500, aNullable: true);
            PropertyErzeugen(pFeatureClass, "T3", "", DataType.DataType_String, 500, aNullable: true);
            PropertyErzeugen(pFeatureClass, "T4", "", DataType.DataType_String, 500, aNullable: true);
        }
        catch (Exception ex)
		{
			m_ErrAus = $"Fehler beim PropertyErzeugen\n{ex}";
			return false;
		}
		return true;
	}

	/// <summary>
	/// Adds all 16 column values of one feature to an insert's value collection, the SDF column set
	/// from PropertiesAllgemeinErzeugen.
	/// </summary>
	public bool PropertiesEintragen(PropertyValueCollection PropCol, SFdoProp cvProp)
	{
		string value;
		// An empty ENum takes the next counter value. For example, with m_ENum at 0, two features
		// with empty ENum get "1" and "2". The counter runs across all classes written through
		// this instance.
		if (cvProp.ENum == "")
		{
			m_ENum++;
			value = $"{m_ENum}";
		}
		else
		{
			value = cvProp.ENum;
		}
		PropertyValue propertyValue = new PropertyValue();
		propertyValue.Name = new Identifier("ENum");
		PropCol.Add(propertyValue);
		propertyValue.Value = new DataValue(value);
		PropertyValue propertyValue2 = new PropertyValue();
		propertyValue2.Name = new Identifier("Thema");
		PropCol.Add(propertyValue2);
		propertyValue2.Value = new DataValue(cvProp.Thema);
		PropertyValue propertyValue3 = new PropertyValue();
		propertyValue3.Name = new Identifier("Tooltip");
		PropCol.Add(propertyValue3);
		propertyValue3.Value = new DataValue(cvProp.Tooltip);
		PropertyValue propertyValue4 = new PropertyValue();
		propertyValue4.Name = new Identifier("TooltipDyn");
		PropCol.Add(propertyValue4);
		propertyValue4.Value = new DataValue(cvProp.TooltipDyn);
		PropertyValue propertyValue5 = new PropertyValue();
		propertyValue5.Name = new Identifier("URL");
		PropCol.Add(propertyValue5);
		propertyValue5.Value = new DataValue(cvProp.URL);
		PropertyValue propertyValue6 = new PropertyValue();
		propertyValue6.Name = new Identifier("Aktion_Doppelklick");
		PropCol.Add(propertyValue6);
		propertyValue6.Value = new DataValue(cvProp.Aktion_Doppelklick);
		PropertyValue propertyValue7 = new PropertyValue();
		propertyValue7.Name = new Identifier("DokuVwg");
		PropCol.Add(propertyValue7);
		propertyValue7.Value = new DataValue(cvProp.DokuVwg);
		PropertyValue propertyValue8 = new PropertyValue();
		propertyValue8.Name = new Identifier("ObjektBezeichner");
		PropCol.Add(propertyValue8);
		propertyValue8.Value = new DataValue(cvProp.ObjektBezeichner);
		PropertyValue propertyValue9 = new PropertyValue();
		propertyValue9.Name = new Identifier("ParaString");
		PropCol.Add(propertyValue9);
		propertyValue9.Value = new DataValue(cvProp.ParaString);
		PropertyValue propertyValue10 = new PropertyValue();
		propertyValue10.Name = new Identifier("T1");
		PropCol.Add(propertyValue10);
		propertyValue10.Value = new DataValue(cvProp.T1);
		PropertyValue propertyValue11 = new PropertyValue();
		propertyValue11.Name = new Identifier("T2");
		PropCol.Add(propertyValue11);
		propertyValue11.Value = new DataValue(cvProp.T2);
		PropertyValue propertyValue12 = new PropertyValue();
		propertyValue12.Name = new Identifier("T3");
		PropCol.Add(propertyValue12);
		propertyValue12.Value = new DataValue(cvProp.T3);
		PropertyValue propertyValue13 = new PropertyValue();
		propertyValue13.Name = new Identifier("T4");
		PropCol.Add(propertyValue13);
		propertyValue13.Value = new DataValue(cvProp.T4);
		PropertyValue propertyValue14 = new PropertyValue();
		propertyValue14.Name = new Identifier("D1");
		PropCol.Add(propertyValue14);
		propertyValue14.Value = new DataValue(cvProp.D1, DataType.DataType_Double);
		PropertyValue propertyValue15 = new PropertyValue();
		propertyValue15.Name = new Identifier("D2");
		PropCol.Add(propertyValue15);
		propertyValue15.Value = new DataValue(cvProp.D2, DataType.DataType_Double);
		PropertyValue propertyValue16 = new PropertyValue();
		propertyValue16.Name = new Identifier("D3");
		PropCol.Add(propertyValue16);
		propertyValue16.Value = new DataValue(cvProp.D3, DataType.DataType_Double);
		// Returns true in every case; failures show up as exceptions in the caller's try block.
		return true;
	}

	/// <summary>
	/// Interleaves the points' coordinates: points (1,2) and (3,4) give [1,2,3,4]. Every element
	/// must be a COS.Punkt, or the cast throws.
	/// </summary>
	public double[] DoubleFeldErzeugen(ArrayList PktFeld)
	{
		double[] array = new double[PktFeld.Count * 2];
		for (int i = 0; i < PktFeld.Count; i++)
		{
			COS.Punkt p = (COS.Punkt)PktFeld[i];
			array[i * 2] = p.x;
			array[i * 2 + 1] = p.y;
		}
		return array;
	}
	/// <summary>
	/// Inserts one line feature into class fcName, creating the class first if needed.
	/// </summary>
	public bool SchreibePolylinie(string fcName, ArrayList PFeld, SFdoProp cvProp)
	{
		// A line with fewer than two points writes nothing but still counts as success.
		if (PFeld.Count < 2)
		{
			return true;
        }

		if (FeatureKlasseErzeugen(fcName))
		{
            IInsert insertCmd;
			PropertyValueCollection insertPCol;
			try
			{
				insertCmd = (IInsert)m_Connection.CreateCommand(CommandType.CommandType_Insert);
				insertCmd.SetFeatureClassName(fcName);
				insertPCol = insertCmd.PropertyValues;
				PropertyValue propertyValue = PropertyEintragen(insertPCol, "Geometrie");
				GeometryValue geometryValue;
				ILineString lineString;
				double[] array = DoubleFeldErzeugen(PFeld);
				// The ordinate count is twice the point count, because each point adds an x and a
				// y.
				lineString = m_FgfGeometryFactory.CreateLineString(0, PFeld.Count * 2, array);
				geometryValue = new GeometryValue(m_FgfGeometryFactory.GetFgf(lineString));
				propertyValue.Value = geometryValue;
				if (!PropertiesEintragen(insertPCol, cvProp))
				{
					return false;
				}
				IFeatureReader featureReader = insertCmd.Execute();
				// The reader returned by Execute is closed at once; the inserted feature is not
				// read back.
				featureReader.Close();
			}
			catch (Exception ex)
			{
				// Only the message is kept here, while the schema methods store the whole
				// exception text.
				m_ErrAus = ex.Message;
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Inserts one polygon feature built from the points of Umring, creating the class first if
	/// needed. There is no minimum point check here, unlike SchreibePolylinie.
	/// </summary>
	public bool SchreibePolygon(string fcName, ArrayList Umring, SFdoProp cvProp)
	{
		if (FeatureKlasseErzeugen(fcName))
		{
			IInsert insertCmd;
			PropertyValueCollection insertPCol;
			try
			{
				insertCmd = (IInsert)m_Connection.CreateCommand(CommandType.CommandType_Insert);
				insertCmd.SetFeatureClassName(fcName);
				insertPCol = insertCmd.PropertyValues;
				PropertyValue propertyValue = PropertyEintragen(insertPCol, "Geometrie");
				double[] array = DoubleFeldErzeugen(Umring);
				// The closed ring is the polygon's outer boundary; it has no inner rings.
				ILinearRing linearRing = m_FgfGeometryFactory.CreateLinearRing(0, Umring.Count * 2, array);
				IPolygon polygon = m_FgfGeometryFactory.CreatePolygon(linearRing, null);
				propertyValue.Value = new GeometryValue(m_FgfGeometryFactory.GetFgf(polygon));
				if (!PropertiesEintragen(insertPCol, cvProp))
				{
					return false;
				}
				IFeatureReader featureReader = insertCmd.Execute();
				featureReader.Close();
			}
			catch (Exception ex)
			{
				m_ErrAus = ex.Message;
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Inserts one point feature at P, creating the class first if needed, with the same columns as
	/// the line and polygon features.
	/// </summary>
	public bool SchreibeText(string fcName, COS.Punkt P, SFdoProp cvProp)
	{
		if (FeatureKlasseErzeugen(fcName))
		{
            IInsert insertCmd;
			PropertyValueCollection insertPCol;
			try
			{
				insertCmd = (IInsert)m_Connection.CreateCommand(CommandType.CommandType_Insert);
				insertCmd.SetFeatureClassName(fcName);
				insertPCol = insertCmd.PropertyValues;
				PropertyValue propertyValue = PropertyEintragen(insertPCol, "Geometrie");
				GeometryValue geometryValue;
				IPoint point;
				IDirectPosition directPosition = m_FgfGeometryFactory.CreatePositionXY(P.x, P.y);
				point = m_FgfGeometryFactory.CreatePoint(directPosition);
				geometryValue = new GeometryValue(m_FgfGeometryFactory.GetFgf(point));
				propertyValue.Value = geometryValue;
				if (!PropertiesEintragen(insertPCol, cvProp))
				{
					return false;
				}
				IFeatureReader featureReader = insertCmd.Execute();
				featureReader.Close();
			}
			catch (Exception ex)
			{
				m_ErrAus = ex.Message;
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Opens a folder of shapefiles through DefaultFileLocation; m_SDFPfad is left unchanged.
	/// </summary>
	public bool ShpVerbindungHerstellen(string ShpOrdner)
	{
        try
        {
            IConnectionManager connectionManager = FeatureAccessManager.GetConnectionManager();
            m_Connection = connectionManager.CreateConnection(m_ProviderName);
            m_Connection.ConnectionString = $"DefaultFileLocation={ShpOrdner}";
            m_Connection.Open();
        }
        catch (Exception ex)
		{
			m_ErrAus = $"Fehler beim Öffnen von {ShpOrdner}\n{ex}";
			return false;
		}
		return true;
	}

	/// <summary>
	/// Starts a new in-memory schema named Default for the shapefile store; nothing is written
	/// until ShpFeatureKlasseErzeugen applies it.
	/// </summary>
	public bool ShpSchemaErzeugen()
	{
		try
		{
			IApplySchema applySchema = (IApplySchema)m_Connection.CreateCommand(CommandType.CommandType_ApplySchema);
			m_Schema = new FeatureSchema("Default", "");
		}
		catch (Exception ex)
		{
			m_ErrAus = $"Fehler beim Erzeugen des Schemas\n{ex}";
			return false;
		}
		return true;
	}

	/// <summary>
	/// Shapefile counterpart of FeatureKlasseErzeugen, using the same name set, schema field and
	/// rollback on failure. It differs in its geometry property and its column set.
	/// </summary>
	public bool ShpFeatureKlasseErzeugen(string Name)
	{
		if (!m_MapFeatureKlassen.ContainsKey(Name))
		{
			m_MapFeatureKlassen.Add(Name, null);
			FeatureClass featureClass = null;
            GeometricPropertyDefinition geometricPropertyDefinition;
			IApplySchema applySchema;
			try
			{
				applySchema = (IApplySchema)m_Connection.CreateCommand(CommandType.CommandType_ApplySchema);
				featureClass = new FeatureClass(Name, "");
				m_FeatureClass = featureClass;
				featureClass.IsAbstract = false;
				// Named Geometry here, while FeatureKlasseErzeugen uses Geometrie.
				geometricPropertyDefinition = new GeometricPropertyDefinition("Geometry", "Geometry");
				geometricPropertyDefinition.GeometryTypes = 4;
				geometricPropertyDefinition.HasElevation = false;
				featureClass.Properties.Add(geometricPropertyDefinition);
				m_FeatureClass.GeometryProperty = geometricPropertyDefinition;
				ShpPropertiesAllgemeinErzeugen(m_FeatureClass);
				m_Schema.Classes.Add(featureClass);
				applySchema.FeatureSchema = m_Schema;
				applySchema.Execute();
			}
			catch (Exception ex)
			{
				// The failed class leaves the schema, so later applies go without it.
				m_MapFeatureKlassen.Remove(Name);
				m_Schema?.Classes.Remove(featureClass);
				m_ErrAus = $"Fehler beim Erzeugen der FeatureKlasse {Name}\n{ex}";
				return false;
			}
			return true;
		}
        else
		{
			return true;
		}
	}

	/// <summary>
	/// Shapefile columns are all strings with upper-case names: ID with length 600 and the rest
	/// with 255. Only ID and THEMA are non-nullable.
	/// </summary>
	public bool ShpPropertiesAllgemeinErzeugen(FeatureClass pFeatureClass)
	{
		try
		{
			PropertyErzeugen(pFeatureClass, "ID", "Modellgebiet", DataType.DataType_String, 600, aNullable: false);
			PropertyErzeugen(pFeatureClass, "THEMA", "Thema", DataType.DataType_String, 255, aNullable: false);
			PropertyErzeugen(pFeatureClass, "TOOLTIP", "Tooltip", DataType.DataType_String, 255, aNullable: true);
			PropertyErzeugen(pFeatureClass, "TOOLTIPDYN", "dynamischer Tooltip", DataType.DataType_String, 255, aNullable: true);
			PropertyErzeugen(pFeatureClass, "COUNTRY_DE", "", DataType.DataType_String, 255, aNullable: true);
			PropertyErzeugen(pFeatureClass, "COUNTRY_EN", "", DataType.DataType_String, 255, aNullable: true);
			PropertyErzeugen(pFeatureClass, "COORDIN_DE", "", DataType.DataType_String, 255, aNullable: true);
			PropertyErzeugen(pFeatureClass, "COORDIN_EN", "", DataType.DataType_String, 255, aNullable: true);
			PropertyErzeugen(pFeatureClass, "AREA", "", DataType.DataType_String, 255, aNullable: true);
		}
		catch (Exception ex)
		{
			m_ErrAus = $"Fehler beim PropertyErzeugen\n{ex}";
			return false;
		}
		return true;
	}

	/// <summary>
	/// Inserts one point feature per entry of cvPropFeld in a single batched insert, creating the
	/// class through the SDF builder if needed.
	/// </summary>
	public bool SchreibeTexte(string fcName, List<COS.Punkt> PFeld, List<SFdoProp> cvPropFeld)
	{
		if (FeatureKlasseErzeugen(fcName))
		{
			SFdoProp sFdoProp;
			ParameterValueCollection parameterValueCollection;
            IInsert insertCmd;
			ArrayList punktListe;
			try
			{
				insertCmd = (IInsert)m_Connection.CreateCommand(CommandType.CommandType_Insert);
				insertCmd.SetFeatureClassName(fcName);
				// Binds the properties to parameters once; each loop pass below only supplies the
				// values for one row.
				InsertParameterDefinieren(insertCmd);
				int i = 0;
				while (i < cvPropFeld.Count)
				{
					sFdoProp = cvPropFeld[i];
					parameterValueCollection = new ParameterValueCollection();
					// ENum is passed as given; the counter fallback in PropertiesEintragen is not
					// used here.
					parameterValueCollection.Add(new ParameterValue("pENum", new StringValue(sFdoProp.ENum)));
					parameterValueCollection.Add(new ParameterValue("pThema", new StringValue(sFdoProp.Thema)));
					parameterValueCollection.Add(new ParameterValue("pTooltip", new StringValue(sFdoProp.Tooltip)));
					parameterValueCollection.Add(new ParameterValue("pTooltipDyn", new StringValue(sFdoProp.TooltipDyn)));
					parameterValueCollection.Add(new ParameterValue("pAktion_Doppelklick", new StringValue(sFdoProp.Aktion_Doppelklick)));
					parameterValueCollection.Add(new ParameterValue("pParaString", new StringValue(sFdoProp.ParaString)));
					parameterValueCollection.Add(new ParameterValue("pT1", new StringValue(sFdoProp.T1)));
					parameterValueCollection.Add(new ParameterValue("pT2", new StringValue(sFdoProp.T2)));
					parameterValueCollection.Add(new ParameterValue("pT3", new StringValue(sFdoProp.T3)));
					parameterValueCollection.Add(new ParameterValue("pT4", new StringValue(sFdoProp.T4)));
					parameterValueCollection.Add(new ParameterValue("pD1", new DoubleValue(sFdoProp.D1)));
					parameterValueCollection.Add(new ParameterValue("pD2", new DoubleValue(sFdoProp.D2)));
					parameterValueCollection.Add(new ParameterValue("pD3", new DoubleValue(sFdoProp.D3)));
					punktListe = new ArrayList();
					// PFeld is read at the same index, so it needs at least as many points as
					// cvPropFeld has entries.
					punktListe.Add(PFeld[i]);
					double[] array = DoubleFeldErzeugen(punktListe);
					// The array holds one point's two ordinates.
					IPoint point = m_FgfGeometryFactory.CreatePoint(0, array);
					byte[] fgf = m_FgfGeometryFactory.GetFgf(point);
					parameterValueCollection.Add(new ParameterValue("pGeometrie", new GeometryValue(fgf)));
					// Rows are added only when the command exposes a batch collection.
					if (insertCmd.BatchParameterValues != null)
					{
						insertCmd.BatchParameterValues.Add(parameterValueCollection);
					}
					i++;
				}
				// One Execute inserts every row collected above.
				IFeatureReader featureReader = insertCmd.Execute();
				featureReader.Close();
			}
			catch (Exception ex)
			{
				m_ErrAus = ex.Message;
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Makes the insert command reusable for many rows: the values come from parameters rather than
	/// being fixed once. It always returns true.
	/// </summary>
	public bool InsertParameterDefinieren(IInsert insertCmd)
	{
		// Each property takes its value from the parameter that SchreibeTexte sets for every row:
		// its name with a leading p.
		string[] namen = { "ENum", "Thema", "Tooltip", "TooltipDyn", "Aktion_Doppelklick", "ParaString", "T1", "T2", "T3", "T4", "D1", "D2", "D3", "Geometrie" };
		foreach (string name in namen)
		{
			PropertyEintragen(insertCmd.PropertyValues, name).Value = new Parameter($"p{name}");
		}
		return true;
	}
}
