/*
 * Lays out a one-page progress note printout: a company header, the client's name, tables of the
 * note's focus and visit type flags, and a bordered date-and-comment table.
 */
using System;
using PrintVersion1;

namespace SELRABEX
{
   public class ProgressNoteReport : PrintVersion1.Document
   {

      ProgressNote note_ = null;
      int size = 4;
      /// <summary>
      /// size is passed to styleR.Resize for the note text row only; the headings use fixed sizes.
      /// </summary>
      public ProgressNoteReport(ProgressNote note, int size = 4)
      {
         note_ = note;
         this.size = size;
      }


      /// <summary>
      /// Builds the page when called. note_ must be set, and its ClientId must resolve through
      /// Client.Get, because FullName is read from the result.
      /// </summary>
      public override void Create()
      {
         Style styleR = new Style();
         Page pg = AddPage();
         pg.Table.AppendRow(Company.Name, styleR.Resize(6).Bold.Center);
         Table table = pg.Table.AppendTable();
         table.Add(0, 0, "PROGRESS NOTE FOR:", styleR.Resize(3).Bold);
         table.Add(0, 1, Client.Get(note_.ClientId).FullName.ToUpper(), styleR.Resize(2));

         Table focus = table.AddTable(1, 0);
         focus.RowSpan = 2;
         Table type = table.AddTable(2, 0);
         type.RowSpan = 2;

         // FocusMembers and FocusTitles are read with the same index, so FocusTitles must have at
         // least as many entries as FocusMembers. The same holds for VisitTypeMembers and
         // VisitTypeTitles.
         for (int i = 0; i < ProgressNote.FocusMembers.Length; i++)
            focus.Append(note_.getBool(ProgressNote.FocusMembers[i]), ProgressNote.FocusTitles[i]);

         type.Append("VISIT TYPE:", 2);
         for (int i = 0; i < ProgressNote.VisitTypeMembers.Length; i++)
            type.Append(note_.getBool(ProgressNote.VisitTypeMembers[i]), ProgressNote.VisitTypeTitles[i]);

         focus.ColumnsAutosize();
         type.ColumnsAutosize();

         pg.Table.AppendRow("\n");

         Table note = pg.Table.AppendTable();
         
         note.Width = 7.5f;
         // The header row uses a fixed height; the policy is switched to dynamic before the
         // comment row so that row can grow with the note text.
         note.DefaultRowSizePolicy = Table.Row.SizePolicy.FIXED;
         note.Append("DATE:", styleR.Resize(5).Bold , "COMMENT:" , styleR.Resize(5).Bold);
         note.DefaultRowSizePolicy = Table.Row.SizePolicy.DYNAMIC;
         note.Append(DTime.ToMMddyyyy(note_.Date , "/"), note_.Note , styleR.Resize(size));
         note.SetBorder(RectangleStyle.Border.ALL);
         note.ColumnsAutosize(0);
         // Row 1, column 1 is the comment cell; it gets a fixed 6.5 by 7 size with AdjustFont
         // turned on.
         note.GetItem(1, 1).Width = 6.5f;
         note.GetItem(1, 1).Height = 7f;
         (note.GetItem(1, 1) as Text).AdjustFont = true;


      }





   }
}
