/*
 * Opens a workbook in its own Excel instance, caches its worksheets by name, and later shuts the
 * instance down so the Excel process can exit. Open needs a wrapper that is new or already closed.
 * Close then releases the workbook, the workbooks collection and the application in that order,
 * and clears the cache. Save works only between Open and Close.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Application = Microsoft.Office.Interop.Excel.Application;

public class ExcelWrapper
{
    public Application application = null;
    public Workbooks workbooks = null;
    public Workbook workbook = null;

    public Dictionary<string, Worksheet> Sheets { get; private set; }

    public ExcelWrapper()
    {
        Sheets = new Dictionary<string, Worksheet>();
    }

    public void Open(string filePath, bool visible = true)
    {
        // Close sets application back to null, so this guard lets the wrapper be reopened after
        // Close but stops a second Open from leaving the first Excel instance unreleased.
        if (application != null)
        {
            throw new Exception("Excelを未解放の状態で起動できません。メモリリーク防止のため処理を中断します。");
        }

        // Creates Excel by its ProgID, so whatever is registered as Excel.Application is started.
        application = (Application)Microsoft.VisualBasic.Interaction.CreateObject("Excel.Application");
        application.Visible = visible;

        workbooks = application.Workbooks;
        workbook = workbooks.Open(filePath);

        Sheets sheets = workbook.Sheets;
        foreach (Worksheet sheet in sheets)
        {
            // Assigning through the indexer replaces any existing entry instead of throwing on a
            // repeated key.
            Sheets[sheet.Name] = sheet;
        }
        // Only the collection wrapper is released here; each worksheet stays referenced in Sheets
        // until Close clears it.
        if (Marshal.IsComObject(sheets)) Marshal.ReleaseComObject(sheets);
    }

    public void Close()
    {
        if (workbook != null)
        {
            ((_Workbook)workbook).Close(false);
            if (Marshal.IsComObject(workbook)) Marshal.ReleaseComObject(workbook);
            workbook = null;
        }

        if (workbooks != null)
        {
            if (Marshal.IsComObject(workbooks)) Marshal.ReleaseComObject(workbooks);
            workbooks = null;
        }

        if (application != null)
        {
            application.Quit();
            if (Marshal.IsComObject(application)) Marshal.ReleaseComObject(application);
            application = null;
        }

        // The cached worksheets are let go first, so collecting twice lets finalizers of leftover
        // COM wrappers (such as those worksheets) run and the Excel process can exit.
        Sheets.Clear();

        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    public void Save()
    {
        workbook.Save();
    }
}
