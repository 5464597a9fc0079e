/*
 * Lets the user pick a .csv path and writes every column header and cell of a DataGridView to it
 * as UTF-8 text. Any file already at that path is deleted first; if the delete fails, an error is
 * shown and nothing is written.
 */
#region NameSpace

using System;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
#endregion


namespace GarveNex.Utils
{
    class ExportHelper
    {
        public static void ExportGrid(DataGridView gridView, string ctrlfromName)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "CSV (*.csv)|*.csv";
            sfd.FileName = ctrlfromName;
            var error = false;
            // Each \r or \n matched on its own is replaced with nothing, which removes CRLF pairs
            // as well.
            string line = "(\n|\r|\r\n)";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                if (File.Exists(sfd.FileName))
                {
                    try
                    {
                        File.Delete(sfd.FileName);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        error = true;
                        MessagePopup.ShowError("It wasn't possible to write the data to the disk. Becuase " + ex.Message);
                    }
                }
                if (!error)
                {
                    try
                    {
                        #region writing header and footer
                        int columnCount = gridView.Columns.Count;
                        string headerText = "";
                        string[] outputCsv = new string[gridView.Rows.Count + 1];
                        
                        for (int i = 0; i < columnCount; i++)
                        {
                            headerText += gridView.Columns[i].HeaderText?.ToString() + ",";
                        }
                        outputCsv[0] += headerText;

                        for (int i = 1; (i - 1) < gridView.Rows.Count; i++)
                        {
                            for (int j = 0; j < columnCount; j++)
                            {
                                // For a null cell, Value?.ToString() is null; Replace is skipped
                                // and null + "," gives ",".
                                var record = gridView.Rows[i - 1].Cells[j].Value?.ToString().Replace(","," ") + ",";
                                record = Regex.Replace(record, line, "", RegexOptions.Compiled);
                                outputCsv[i] += record;
                            }
                        }
                        #endregion
                        #region saving to a specified location
                        File.WriteAllLines(sfd.FileName, outputCsv, Encoding.UTF8);
                        MessagePopup.ShowMessage("Data exported successfully to - " + sfd.FileName);

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Write failures such as a locked file or a missing folder are shown to
                        // the user instead of being thrown.
                        MessagePopup.ShowError("Error: " + ex.Message);
                    }

                }
            }
            sfd.Dispose();
        }
    }
}
