using System;

/// <summary>Container für Fdo Properties aus einer SQLite-Datenbank</summary>
public class SFdoProp {
    public String ENum;
    public String Tooltip;
    public String TooltipDyn;
    public String URL;
    // Aktion Doppelklick: CAD=DWG-Stream, XLS=Excel-Stream, URL öffnet URL, Report=Report siehe *.cs
    public String Aktion_Doppelklick;
    public String DokuVwg;
    // Objekt als String, kann für Listen/Versionen usw. benutzt werden, ist egal:
    public String ObjektBezeichner;
    public String ParaString;
    public String Thema;
    /// <summary>
    /// An unset number reads as zero, indistinguishable from a stored zero.
    /// </summary>
    public Double D1;
    public Double D2;
    public Double D3;

    //für Lokalisierung belegt. belegt T1-T4 mit n automatik, falls nicht anders gesagt
    public String T1;
    public String T2;
    public String T3;
    public String T4;

    /// <summary>
    /// Because Init runs here, no string field starts out null.
    /// </summary>
    public SFdoProp() {
        Init();
    }

    /// <summary>
    /// Resets every field to an empty string or zero, so a reused instance keeps nothing from an
    /// earlier load.
    /// </summary>
    public void Init() {
        String leer = "";

        ENum = "";
        Thema = leer;
        ObjektBezeichner = leer;
        ParaString = leer;
        DokuVwg = leer;
        Aktion_Doppelklick = leer;
        URL = leer;
        TooltipDyn = leer;
        Tooltip = leer;
        D3 = 0;
        D2 = 0;
        D1 = 0;

        T4 = leer;
        T3 = leer;
        T2 = leer;
        T1 = leer;
    }
}
