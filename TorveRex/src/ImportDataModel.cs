/*
 * Holds a file path, a DataSet and a table name string; the setter stores the given DataSet
 * reference, so changes made through either holder are seen by both.
 */
using System.Data;
using System.Windows;

namespace TorveRex
{
    public class ImportDataModel
    {
        private string filePath;
        private DataSet dsData;
        private string checkTabelName;

        public string FilePath { get => filePath; set => filePath = value; }
        public DataSet DsData { get => dsData; set => dsData = value; }
        public string CheckTabelName { get => checkTabelName; set => checkTabelName = value; }
    }
}
