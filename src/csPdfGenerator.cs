/*
 * Builds a transmittal letter as a PDF on the user's desktop and then records it in the database.
 * generatePdf writes the page top to bottom in the order of its document.Add calls: logo,
 * recipient block, reference block, greeting, the drawing table from appendDrawingTable and
 * appendRow, a note, and a signature ending with data.user. The same data.dwgNoAndDescs entries
 * feed both the table and saveToDB, which stores one Transmittal row and one TransmittalDwg row
 * per entry. The transmittal code names the file and fills both the Ref. line and the RefCode
 * column, which keeps the three matched.
 */
using iText.IO.Image;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using BraraVel.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace BraraVel
{
    internal class csPdfGenerator
    {
        internal static void generatePdf(pdfData data)
        {

            // With no drawings nothing happens at all: no PDF file, no database rows and no
            // message box.
            if (data.dwgNoAndDescs.Count == 0)
            {
                return;
            }
            
            // select the emplicit desktop folder
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // The file name is the transmittal code plus .pdf, placed straight in the desktop
            // folder, so the code has to be valid as part of a Windows file name.
            PdfWriter writer = new PdfWriter(path + @"\" + data.transmittalCode + ".pdf");
            PdfDocument pdf = new PdfDocument(writer);
            Document document = new Document(pdf);

            // The font comes from resource bytes and is embedded in the PDF when possible; this
            // one instance is passed to every styled run and to the table helpers.
            PdfFont font = iText.Kernel.Font.PdfFontFactory.CreateFont(Properties.Resources.GaramondPremrPro_Med, iText.Kernel.Font.PdfFontFactory.EmbeddingStrategy.PREFER_EMBEDDED);

            // Three empty paragraphs push the logo down from the top margin.
            document.Add(new Paragraph("\n") );
            document.Add(new Paragraph("\n"));
            document.Add(new Paragraph("\n"));
            // The logo resource is a System.Drawing image; ImageConverter turns it into a byte
            // array that ImageDataFactory can read, and the image is then drawn 300 points wide
            // and centred.
            iText.Layout.Element.Image image = new iText.Layout.Element.Image(ImageDataFactory.Create((new ImageConverter()).ConvertTo(Properties.Resources.ValvivelDesign_Logo, typeof(byte[])) as byte[]));
            image.SetWidth(300);
            image.SetHorizontalAlignment(iText.Layout.Properties.HorizontalAlignment.CENTER);

            document.Add(image);
            document.Add(new Paragraph("\n"));


            // Each line of the recipient block is a Text run ending in a newline inside one
            // paragraph, so the lines stay together with no paragraph spacing between them.
            Paragraph address = new Paragraph();
            address.Add(new Text("Obronix Yacht Builders\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f).SetFont(font));


            address.Add(new Text("Attn. John Sample\n")
                    .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                    .SetFontSize(9f)
                  .SetFont(font));

            address.Add(new Text("Example Plaza Block A 100\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
              .SetFont(font));

            address.Add(new Text("00000 Sample City\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
              .SetFont(font));

            address.Add(new Text("Turkey\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
              .SetFont(font));

            address.Add(new Text("\n")
                        .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                        .SetFontSize(9f)
                      .SetFont(font));

            document.Add(address);

            document.Add(new Paragraph(""));
            //new line



            Paragraph reference = new Paragraph();


            // The date arrives already formatted in data.dateWithMonthName; nothing here formats
            // it.
            reference.Add(new Text("Antalya, " + data.dateWithMonthName + "\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));

            reference.Add(new Text("Ref.           :\t" + data.transmittalCode + "\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));

            // The project and subject lines are fixed text and do not use data.projectId.
            reference.Add(new Text("Project     :\tOBRONIX602\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));

            reference.Add(new Text("Subject     :\tOBRONIX602; transmittal of files, For Information\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));

            reference.Add(new Text("\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));

            document.Add(reference);


            document.Add(new Paragraph(""));
            //new line
            
            Paragraph greeting = new Paragraph();


            greeting.Add(new Text("Dear Mr.,\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));


            greeting.Add(new Text("The following drawings and/or files have been sent to you today:\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));


            document.Add(greeting);


            // The table sits between the greeting and the note because document content is laid
            // out in the order it is added.
            appendDrawingTable(document, data , font);

            Paragraph note = new Paragraph();

            // Only the blank line and the Note: heading are underlined; the body text that follows
            // is not.
            note.Add(new Text("\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetUnderline()
                .SetFont(font));

            note.Add(new Text("Note:\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetUnderline()
                .SetFont(font));

            note.Add(new Text("We are sending the above mentioned document(s) to you solely for your information. These documents are not to be used for production purposes as they have not been approved yet and they could still be modified in the (near) future. If you decide to use these documents despite that they have not been approved of, Valvivel Design can not be held responsible for any consequences.\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));

            // Blank runs set only the size, which keeps their line height at the same 9pt as the
            // text around them.
            note.Add(new Text("\n")
                .SetFontSize(9f));

            note.Add(new Text("We hope to have been of service to you with this information.")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));

            note.Add(new Text("\n")
                .SetFontSize(9f));

            note.Add(new Text("\n")
                .SetFontSize(9f));

            note.Add(new Text("\n")
                .SetFontSize(9f));


            note.Add(new Text("Kind regards,\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));

            note.Add(new Text("Valvivel Design\n")
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));

            note.Add(new Text("\n")
                .SetFontSize(9f));

            // The user's name is the last line of the letter and has no newline after it.
            note.Add(new Text(data.user)
                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .SetFontSize(9f)
                .SetFont(font));

            document.Add(note);
            
            // Close finishes the file. saveToDB comes after it, so an exception while building the
            // PDF leaves the database untouched.
            document.Close();

            saveToDB(data);

            // This message appears only if both the PDF and the database steps finish without an
            // exception.
            BraraVel.View.Forms.AppMessageBox.Show("PDF saved to desktop and database!", "ValvivelScheduler");
        }

        //save transmittal to db
        private static void saveToDB(pdfData data)
        {
            // The context is disposed when the using block ends, after every row has been saved.
            using (scheduleClientEntities context = new scheduleClientEntities())
            {
                // The first SaveChanges fills transmittal.ID from the database, and the drawing
                // rows below need that ID as their TransmittalID. The stored date is the UTC time
                // of saving, not data.dateWithMonthName.
                Transmittal transmittal = context.Transmittal.Add(new Transmittal()
                {
                    ProjectID = data.projectId,
                    RefCode = data.transmittalCode,
                    Date = DateTime.UtcNow,
                    UserID = data.userId
                });

                context.SaveChanges();


                // Each entry maps its key to No and its value to Name and is saved on its own, so
                // a failure partway leaves the transmittal and the earlier drawing rows already
                // stored.
                foreach (KeyValuePair<string, string> entry in data.dwgNoAndDescs)
                {
                    context.TransmittalDwg.Add(new TransmittalDwg()
                    {
                        TransmittalID = transmittal.ID,
                        Name = entry.Value,
                        No=entry.Key
                    });

                    context.SaveChanges();
                }
            }
        }

        static void appendDrawingTable(Document document, pdfData data, PdfFont font)
        {
            // The table has two columns, 500 points wide and centred; false for largeTable means
            // it is built whole in memory and added in one go.
            Table table = new Table(2, false).SetHorizontalAlignment(iText.Layout.Properties.HorizontalAlignment.CENTER);
            table.SetWidth(500);



            // The header row is two cells: drawing number, then description.
            table.AddCell(new Cell(1, 1).SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .Add(new Paragraph("Drawing nr:").SetFontSize(9f)
                .SetFont(font)));

            table.AddCell(new Cell(1, 1).SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .Add(new Paragraph("Description:").SetFontSize(9f)
                .SetFont(font)));



            // Rows follow the enumeration order of dwgNoAndDescs, the same order in which saveToDB
            // stores them.
            foreach (KeyValuePair<string, string> entry in data.dwgNoAndDescs)
            {
                appendRow(table, entry.Key, entry.Value, font);
            }


            document.Add(table);
        }

        //method for appending a row to the drawing table
        static void appendRow(Table table, string dwgNo, string desc, PdfFont font)
        {

            // Cells fill the table left to right, so each pair of cells makes one row; adding a
            // different number of cells here would shift every later row.
            table.AddCell(new Cell(1, 1).SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .Add(new Paragraph(dwgNo).SetFontSize(9f)
                .SetFont(font)));


            table.AddCell(new Cell(1, 1).SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT)
                .Add(new Paragraph(desc).SetFontSize(9f)
                .SetFont(font)));


        }
    }
}
