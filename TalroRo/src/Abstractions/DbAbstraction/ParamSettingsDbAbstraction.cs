/*
 * Table and column names of the key–value settings table, whose keys are the strings in
 * ParamSettingsAbstraction.
 */
namespace TalroRo.Abstractions.DbAbstraction
{
    public static class ParamSettingsDbAbstraction
    {
        public static string DbTable = "Table1Info";
        public static string KeyColumnName = "Parametr_Name";
        public static string ValueColumnName = "Wartosc";
    }
}
