/*
 * Holds the input and output of an MDB table query: the database path, a list of table
 * descriptions and a status text. The constructor starts the status at "ok" and the list empty,
 * and disposal releases nothing.
 */
using System;
using System.Collections.Generic;
using OSGeo.FDO.Schema;
using OSGeo.FDO.Geometry;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Commands;

namespace tellaRel
{
	public class MdbDienste : IDisposable
	{
		public MdbDienste()
		{
			m_String_AusStatus = "ok";
			m_EinMdbTabellenInfo = new List<MdbTabellenInfo>();
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public string EinMdbPfad
		{
			get { return m_EinMdbPfad; }
			set { m_EinMdbPfad = value; }
		}

		public List<MdbTabellenInfo> AusMdbTabellen
		{
			// The getter hands out this same list instance, so anything a caller adds to it
			// changes this object's state directly.
			get { return m_EinMdbTabellenInfo; }
			set { m_EinMdbTabellenInfo = value; }
		}

		public string AusStatus
		{
			get { return m_String_AusStatus; }
			set { m_String_AusStatus = value; }
		}

		private string m_EinMdbPfad;
		private List<MdbTabellenInfo> m_EinMdbTabellenInfo;
		private string m_String_AusStatus;
	}
}
