/*
 * Loads Excel workbooks through OLE DB and CSV files through StreamReader into DataTable or
 * DataSet objects. Each Excel method opens its own connection, mostly choosing the provider from
 * the file extension. It then reads the sheets listed in the OLE DB schema, or the one sheet the
 * caller names, with "select * from [name]". Afterwards it keeps the provider's column names,
 * renames them to 未定义列0, 未定义列1 and so on, or passes the table to GetTable, which puts the header
 * row back in as data. The CSV methods split lines on commas, or with a regular expression in
 * csv2dt, and take the columns from one chosen line. No state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace RenviRo.Tools
{
    public class ReadFileHelper
    {
        /// <summary>
        /// 读取Excel
        /// </summary>
        /// <param name="FileName">文件路径</param>
        /// <param name="isContain">首行是否都有值（ture：为都有标题，false：无标题）</param>
        /// <returns></returns>
        public static System.Data.DataSet ExcelToDataSet(string FileName, bool isContain)
        {
            // Returns one DataSet with a table for each listed sheet that could be read, each
            // named after its schema entry. With isContain true the provider's header-row column
            // names are kept. With false, each table goes through GetTable, so the header row
            // comes back as data row 0. The result is null when the schema lists no tables.
            System.Data.OleDb.OleDbConnection odbcexcel;
            System.Data.OleDb.OleDbDataAdapter odbcda;
            List<string> lstSheetName = new List<string>();

            // The provider is picked only by the last four characters of the path. ".xlsx" uses
            // ACE and anything else, including ".xls", uses Jet, both with the first row as
            // headers (HDR=YES). A path shorter than four characters throws here.
            if (FileName.Substring(FileName.Length - 4).ToLower() == "xlsx")
                odbcexcel = new OleDbConnection
                    ("Provider=Microsoft.ACE.OLEDB.12.0;Data Source = " + FileName
                    + ";Extended Properties = 'Excel 12.0;HDR=YES;IMEX=1';");
            else
                odbcexcel = new OleDbConnection
                    ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source = " + FileName
                    + ";Extended Properties = 'Excel 8.0;HDR=YES;IMEX=1';");

            // The connection is closed before this method returns.
            odbcexcel.Open();

            System.Data.DataTable odbcSchema;
            // OleDbSchemaGuid.Tables lists each worksheet (such as Sheet1$) and each named range
            // as one row. The "TABLE_Name" lookup still finds the TABLE_NAME column because
            // DataColumnCollection falls back to a case-insensitive name match.
            odbcSchema = odbcexcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            System.Data.DataSet ds = null;
            System.Data.DataTable odbcSheetExcel = new System.Data.DataTable();

            string strsql = string.Empty;
            System.Data.DataTable dt = null;
            if (odbcSchema != null && odbcSchema.Rows.Count > 0)
            {
                ds = new System.Data.DataSet();

                for (int k = 0; k < odbcSchema.Rows.Count; k++)
                {
                    try
                    {
                        // A sheet name containing ']' closes the bracket early, so the query fails
                        // and the catch below skips that sheet.
                        strsql = "select * from  [" + odbcSchema.Rows[k]["TABLE_Name"].ToString() + "]";   //默认页脚 Sheet1$
                        odbcda = new System.Data.OleDb.OleDbDataAdapter(strsql, odbcexcel);
                        odbcSheetExcel = new System.Data.DataTable();
                        // With HDR=YES the first sheet row becomes the column names and only the
                        // rows after it are filled. IMEX=1 asks the provider to read mixed-type
                        // columns as text.
                        odbcda.Fill(odbcSheetExcel);
                        odbcSheetExcel.TableName = odbcSchema.Rows[k]["TABLE_Name"].ToString();
                        lstSheetName.Add(odbcSchema.Rows[k]["TABLE_Name"].ToString());
                        if (!isContain)
                        {
                            dt = GetTable(odbcSheetExcel);
                            ds.Tables.Add(dt);
                        }
                        else
                        {
                            ds.Tables.Add(odbcSheetExcel);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one sheet is passed to ExceptionClass and the loop moves
                        // on, so the DataSet can hold fewer tables than the schema lists.
                        string errorMsg = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                        ExceptionClass.WriteException(errorMsg);
                    }
                }
            }
            odbcexcel.Close();
            return ds;
        }

        /// <summary>
        /// 读取Excel
        /// </summary>
        /// <param name="FileName">文件路径</param>
        /// <param name="dsResult">读取结果</param>
        /// <returns></returns>
        public static List<string> ExcelToDataSet(string FileName, out System.Data.DataSet dsResult)
        {
            // Reads every listed sheet into dsResult, each through GetTable. It returns the
            // collected sheet names only when there are more than one; with zero or one it returns
            // null. A sheet that fails is silently left out.
            System.Data.OleDb.OleDbConnection odbcexcel;
            System.Data.OleDb.OleDbDataAdapter odbcda;
            List<string> lstSheetName = new List<string>();

            if (FileName.Substring(FileName.Length - 4).ToLower() == "xlsx")
                odbcexcel = new OleDbConnection
                    ("Provider=Microsoft.ACE.OLEDB.12.0;Data Source = " + FileName
                    + ";Extended Properties = 'Excel 12.0;HDR=YES;IMEX=1';");
            else
                odbcexcel = new OleDbConnection
                    ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source = " + FileName
                    + ";Extended Properties = 'Excel 8.0;HDR=YES;IMEX=1';");

            odbcexcel.Open();

            System.Data.DataTable odbcSchema;
            odbcSchema = odbcexcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            // Assigned before the loop, so dsResult is an empty DataSet rather than null when the
            // schema lists nothing.
            dsResult = new System.Data.DataSet();
            System.Data.DataTable odbcSheetExcel = new System.Data.DataTable();
            string strsql = string.Empty;
            System.Data.DataTable dt = null;

            if (odbcSchema != null && odbcSchema.Rows.Count > 0)
            {
                for (int k = 0; k < odbcSchema.Rows.Count; k++)
                {
                    try
                    {
                        strsql = "select * from  [" + odbcSchema.Rows[k]["TABLE_Name"].ToString() + "]";   //默认页脚 Sheet1$
                        odbcda = new System.Data.OleDb.OleDbDataAdapter(strsql, odbcexcel);
                        odbcSheetExcel = new System.Data.DataTable();
                        odbcda.Fill(odbcSheetExcel);
                        odbcSheetExcel.TableName = odbcSchema.Rows[k]["TABLE_Name"].ToString();
                        // The name is recorded after Fill succeeds but before GetTable and
                        // Tables.Add, so a failure in either leaves the name listed without a
                        // table.
                        lstSheetName.Add(odbcSchema.Rows[k]["TABLE_Name"].ToString());
                        dt = GetTable(odbcSheetExcel);
                        dsResult.Tables.Add(dt);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            odbcexcel.Close();
            // Example: a workbook listing Sheet1$ and Sheet2$ returns both names. One listing only
            // Sheet1$ returns null, although dsResult still holds that sheet.
            if (lstSheetName.Count > 1) return lstSheetName;
            else return null;
        }

        /// <summary>
        /// 处理Excel首行表头空单元格问题
        /// </summary>
        /// <param name="dtXLS"></param>
        /// <returns></returns>
        private static DataTable GetTable(DataTable dtXLS)
        {
            // Builds a copy with columns F1..Fn by position, writes the source column names into a
            // first row and appends every source row after it. Example: columns Name and Age with
            // two rows give columns F1 and F2 and three rows, the first being "Name", "Age". A
            // null or column-less input gives an empty, unnamed table.
            DataTable newDt = new DataTable();
            if (dtXLS != null && dtXLS.Columns.Count > 0)
            {
                newDt.TableName = dtXLS.TableName;
                for (int i = 0; i < dtXLS.Columns.Count; i++)
                {
                    string strColums = "F" + (i + 1);
                    newDt.Columns.Add(strColums);
                }

                //转换表头
                DataRow dr = newDt.NewRow();
                for (int j = 0; j < dtXLS.Columns.Count; j++)
                {
                    try
                    {
                        dr[j] = dtXLS.Columns[j].ColumnName.ToString();
                    }
                    catch (Exception)
                    {
                    }
                }
                // Inserting at position 0 while the table is still empty puts the header row
                // first; data rows are appended after it.
                newDt.Rows.InsertAt(dr, 0);
                //插入数据
                for (int i = 0; i < dtXLS.Rows.Count; i++)
                {
                    // ItemArray copies values by position, which works because the loop above gave
                    // the new table the same column count.
                    newDt.Rows.Add(dtXLS.Rows[i].ItemArray);
                }

            }
            return newDt;
        }


        /// <summary>
        /// 读取Excel（按最大单元格取）
        /// </summary>
        /// <param name="FileName">文件路径</param>
        /// <param name="dtResult">数据最多的表</param>
        /// <returns></returns>
        public static List<string> ExcelToDatatableByMaxCell(string FileName, out System.Data.DataTable dtResult)
        {
            // Reads each listed sheet, retypes its columns as strings named 未定义列0, 未定义列1 and so
            // on, and keeps only sheets with a non-blank cell. It returns through dtResult a copy
            // of the kept sheet with the largest rows × columns product. The return value follows
            // ExcelToDataSet's rule: kept sheet names when there are more than one, otherwise
            // null.
            System.Data.OleDb.OleDbConnection odbcexcel;
            System.Data.OleDb.OleDbDataAdapter odbcda;
            List<string> lstSheetName = new List<string>();
            // For .xlsx, HDR=YES turns the first row into column names, which the renaming below
            // then replaces. For other files, HDR=NO keeps the first row as data.
            if (FileName.Substring(FileName.Length - 4).ToLower() == "xlsx")
                odbcexcel = new OleDbConnection
                    ("Provider=Microsoft.ACE.OLEDB.12.0;Data Source = " + FileName
                    + ";Extended Properties = 'Excel 12.0;HDR=YES;IMEX=1';");
            else
                odbcexcel = new OleDbConnection
                    ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source = " + FileName
                    + ";Extended Properties = 'Excel 8.0;HDR=NO;IMEX=1';");

            odbcexcel.Open();

            System.Data.DataTable odbcSchema;
            odbcSchema = odbcexcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            dtResult = new System.Data.DataTable();
            System.Data.DataTable odbcSheetExcel = new System.Data.DataTable();
            string strsql = string.Empty;
            System.Data.DataTable[] dts = new DataTable[odbcSchema.Rows.Count];
            try
            {
                for (int k = 0; k < odbcSchema.Rows.Count; k++)
                {
                    try
                    {
                        strsql = "select * from  [" + odbcSchema.Rows[k]["TABLE_Name"].ToString() + "]";   //默认页脚 Sheet1$
                        odbcda = new OleDbDataAdapter(strsql, odbcexcel);
                        odbcSheetExcel = new DataTable();
                        odbcda.Fill(odbcSheetExcel);
                    }
                    catch
                    {
                        // A sheet whose query or Fill fails keeps a null slot and is not named in
                        // lstSheetName.
                        dts[k] = null;
                        continue;
                    }
                    var odbcSheetExcel1 = new DataTable();
                    for (int i = 0; i < odbcSheetExcel.Columns.Count; i++)
                    {
                        // Both tables get the same names because ImportRow copies values into
                        // columns with matching names.
                        odbcSheetExcel.Columns[i].ColumnName = "未定义列" + i;
                        odbcSheetExcel1.Columns.Add("未定义列" + i, Type.GetType("System.String"));
                    }
                    foreach (DataRow row in odbcSheetExcel.Rows)
                    {
                        odbcSheetExcel1.ImportRow(row);
                    }
                    var isData = false;
                    dts[k] = null;
                    // Stops at the first cell that is not empty after trimming. Only then is the
                    // sheet kept and its name added once. A sheet holding only blank cells is
                    // treated like a failed one.
                    for (int m = 0; m < odbcSheetExcel1.Rows.Count; m++)
                    {
                        for (int n = 0; n < odbcSheetExcel1.Columns.Count; n++)
                        {
                            if (odbcSheetExcel1.Rows[m][n].ToString() != null && odbcSheetExcel1.Rows[m][n].ToString().Trim().Length > 0)
                            {
                                dts[k] = odbcSheetExcel1.Copy();
                                isData = true;
                                if (!lstSheetName.Contains(odbcSchema.Rows[k]["TABLE_Name"].ToString()))
                                    lstSheetName.Add(odbcSchema.Rows[k]["TABLE_Name"].ToString());
                                break;
                            }
                        }
                        if (isData)
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (odbcexcel.State == ConnectionState.Open)
                {
                    odbcexcel.Close();
                }
            }

            // Strict greater-than means the earlier sheet wins a tie. Example: Sheet1$ with 10
            // rows and 3 columns scores 30, and Sheet2$ with 5 rows and 8 columns scores 40, so
            // Sheet2$ is copied. If no slot qualifies, dtResult stays the empty table from above.
            int rowsAndColsNumber = 0;
            for (int i = 0; i < dts.Length; i++)
            {
                if (dts[i] != null
                    && dts[i].Rows.Count > 0
                    && dts[i].Columns.Count > 0)
                {
                    int curr = dts[i].Rows.Count * dts[i].Columns.Count;
                    if (curr > rowsAndColsNumber)
                    {
                        rowsAndColsNumber = curr;
                        dtResult = dts[i].Copy();
                    }
                }
            }

            if (lstSheetName.Count > 1) return lstSheetName;
            else return null;
        }


        /// <summary>
        /// 读取CSV
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static System.Data.DataTable OpenCSVOld(string filePath)
        {
            // Uses the first line only to count columns, named F0, F1 and so on, and discards its
            // text; each later line becomes a row of trimmed fields split on every comma. A line
            // with fewer fields than the first throws on strSplit[j]. That stops reading, shows a
            // message box with the line count and returns the rows added so far. Extra fields are
            // dropped.
            System.Data.DataTable dt = new System.Data.DataTable();
            System.IO.StreamReader sr = new StreamReader(filePath, System.Text.Encoding.Default, false);

            string fileContent = "";
            string[] strSplit = null;
            string[] strSplitTitle = null;
            int columnsCount = 0;
            bool columnsIsCreate = true;
            int i = 0;
            try
            {
                while ((fileContent = sr.ReadLine()) != null)
                {
                    // Counts lines including the first, so the number shown on failure is the line
                    // that could not be read.
                    i++;
                    if (columnsIsCreate)
                    {
                        strSplitTitle = fileContent.Split(',');
                        columnsIsCreate = false;
                        columnsCount = strSplitTitle.Length;
                        for (int j = 0; j < columnsCount; j++)
                        {
                            System.Data.DataColumn tc = new System.Data.DataColumn("F" + j);
                            dt.Columns.Add(tc);
                        }
                    }
                    else
                    {
                        strSplit = fileContent.Split(',');
                        System.Data.DataRow dr = dt.NewRow();
                        for (int j = 0; j < columnsCount; j++)
                        {
                            dr[j] = strSplit[j].Trim();
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("sssss" + i);
            }
            sr.Close();
            return dt;
        }


        /// <summary>
        /// 读取CSV
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static System.Data.DataTable OpenCSV(string filePath, bool isContain)
        {
            // Like OpenCSVOld, except that isContain decides what the first line is. With true,
            // its untrimmed text becomes the column names and data starts on line two. With false,
            // columns are named F0, F1 and so on and the first line is also a row. Example: "a, b
            // ,c" with false gives F0 to F2 and a row "a", "b", "c".
            System.Data.DataTable dt = new System.Data.DataTable();
            System.IO.StreamReader sr = new StreamReader(filePath, System.Text.Encoding.Default, false);
            string fileContent = "";
            string[] strSplit = null;
            string[] strSplitTitle = null;
            int columnsCount = 0;
            bool columnsIsCreate = true;
            int i = 0;
            try
            {
                while ((fileContent = sr.ReadLine()) != null)
                {
                    i++;
                    if (columnsIsCreate)
                    {
                        strSplitTitle = fileContent.Split(',');
                        columnsIsCreate = false;
                        columnsCount = strSplitTitle.Length;
                        if (!isContain)
                        {
                            for (int j = 0; j < columnsCount; j++)
                            {
                                System.Data.DataColumn tc = new System.Data.DataColumn("F" + j);
                                dt.Columns.Add(tc);
                            }
                            strSplit = fileContent.Split(',');
                            System.Data.DataRow dr = dt.NewRow();
                            for (int j = 0; j < columnsCount; j++)
                            {
                                dr[j] = strSplit[j].Trim();
                            }
                            dt.Rows.Add(dr);
                        }
                        else
                        {
                            for (int j = 0; j < columnsCount; j++)
                            {
                                // Two equal header texts make Columns.Add throw, so the catch ends
                                // reading with only the columns added before it.
                                System.Data.DataColumn tc = new System.Data.DataColumn(strSplitTitle[j].ToString());
                                dt.Columns.Add(tc);
                            }
                        }
                    }
                    else
                    {
                        strSplit = fileContent.Split(',');
                        System.Data.DataRow dr = dt.NewRow();
                        for (int j = 0; j < columnsCount; j++)
                        {
                            dr[j] = strSplit[j].Trim();
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a short line, stops reading; the error goes to
                // ExceptionClass and the rows read so far are returned.
                string errorMsg = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(errorMsg);
            }
            sr.Close();
            return dt;
        }



        /// <summary>
        /// 表格到dataTable
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static System.Data.DataTable ExcelToDatatable(string FileName)
        {
            // Always uses the Jet provider with HDR=NO, so the first sheet row stays as data.
            // Sheets are read in schema order until one has more than two rows; if none does, the
            // last sheet read is returned. Example: sheets with 2 and 5 rows return the second.
            // Sheets with 1 and 2 rows also return the second. With no listed sheets, the empty
            // table below is returned.
            System.Data.OleDb.OleDbConnection odbcexcel = new OleDbConnection
            ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source = " + FileName
            + ";Extended Properties = 'Excel 8.0;HDR=NO;IMEX=1';");

            odbcexcel.Open();

            System.Data.DataTable odbcSchema;
            odbcSchema = odbcexcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);

            System.Data.DataTable odbcSheetExcel = new System.Data.DataTable();

            string strsql = string.Empty;
            try
            {
                for (int k = 0; k < odbcSchema.Rows.Count; k++)
                {
                    strsql = "select * from  [" + odbcSchema.Rows[k]["TABLE_Name"].ToString() + "]";   //默认页脚 Sheet1$
                    var odbcda = new System.Data.OleDb.OleDbDataAdapter(strsql, odbcexcel);
                    odbcSheetExcel = new System.Data.DataTable();
                    odbcda.Fill(odbcSheetExcel);
                    if (odbcSheetExcel.Rows.Count > 2)
                    {
                        break;
                    }
                }
                for (int i = 0; i < odbcSheetExcel.Columns.Count; i++)
                {
                    odbcSheetExcel.Columns[i].ColumnName = "未定义列" + i;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (odbcexcel.State == ConnectionState.Open)
                {
                    odbcexcel.Close();
                }
            }
            return odbcSheetExcel;
        }

        #region 按SheetName获取Excel数据
        /// <summary>
        /// 按SheetName获取Excel数据
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static System.Data.DataTable ExcelToDatatableByTableName(string FileName, string tableName)
        {
            // Reads the single sheet the caller names, which must match the provider's name for
            // it, such as Sheet1$. Header handling and column renaming follow
            // ExcelToDatatableByMaxCell.
            System.Data.OleDb.OleDbConnection odbcexcel;
            if (FileName.Substring(FileName.Length - 4).ToLower() == "xlsx")
                odbcexcel = new OleDbConnection
                    ("Provider=Microsoft.ACE.OLEDB.12.0;Data Source = " + FileName
                    + ";Extended Properties = 'Excel 12.0;HDR=yes;IMEX=1';");
            else
                odbcexcel = new OleDbConnection
                    ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source = " + FileName
                    + ";Extended Properties = 'Excel 8.0;HDR=NO;IMEX=1';");

            odbcexcel.Open();

            System.Data.OleDb.OleDbDataAdapter odbcda;
            System.Data.DataTable odbcSheetExcel = new System.Data.DataTable();
            string strsql = string.Empty;
            try
            {
                // A null name becomes empty and every ']' is removed, so the name cannot close the
                // bracket early. Example: "Data]x$" is queried as [Datax$].
                strsql = "select * from  [" + (tableName ?? string.Empty).Replace("]", "") + "]";   //默认页脚 Sheet1$
                odbcda = new System.Data.OleDb.OleDbDataAdapter(strsql, odbcexcel);
                odbcSheetExcel = new System.Data.DataTable();
                odbcda.Fill(odbcSheetExcel);
                for (int i = 0; i < odbcSheetExcel.Columns.Count; i++)
                {
                    odbcSheetExcel.Columns[i].ColumnName = "未定义列" + i;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (odbcexcel.State == ConnectionState.Open)
                {
                    odbcexcel.Close();
                }
            }
            return odbcSheetExcel;
        }
        #endregion

        #region 获取CSV
        /// <summary>
        /// 读取CSV
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static System.Data.DataTable csv2dt(string filePath, int n)
        {

            // Skips lines before line n, uses line n for column names and makes each later line a
            // row. The pattern matches, at line start or after each comma, either a double-quoted
            // field where "" stands for a quote, or a run of non-comma characters. The quotes stay
            // in the value. Example: with n = 2 and lines title, id,name and 1,"a,b", the columns
            // are id and name and the row holds 1 and "a,b" with its quotes. With n below 1 no
            // columns exist and the first row assignment throws.
            string strpat = "(?<=^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)";
            System.Data.DataTable dt = new System.Data.DataTable();
            System.IO.StreamReader sr = new StreamReader(filePath, System.Text.Encoding.Default, false);

            int i = 0;
            int j = 0;
            sr.Peek();
            // Peek returns -1 at end of file, which ends the loop; a next character with code 0
            // ends it too.
            while (sr.Peek() > 0)
            {
                j++;
                string rowstr = sr.ReadLine();
                if (j >= n)
                {
                    if (j == n)
                    {
                        MatchCollection colmat = System.Text.RegularExpressions.Regex.Matches(rowstr, strpat);

                        foreach (Match mat in colmat)
                        {
                            dt.Columns.Add(mat.Value);
                        }

                    }
                    else
                    {

                        // A row with more fields than the header makes dr[i] throw; fewer fields
                        // leave the remaining columns DBNull.
                        MatchCollection matc = System.Text.RegularExpressions.Regex.Matches(rowstr, "(?<=^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)");
                        i = 0;
                        System.Data.DataRow dr = dt.NewRow();
                        foreach (Match ma in matc)
                        {
                            dr[i] = ma.Value;
                            i++;
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }
            sr.Close();
            return dt;
        }
        #endregion


    }





}
