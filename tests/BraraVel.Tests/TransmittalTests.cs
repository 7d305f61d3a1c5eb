/*
 * Tests csPdfGenerator.generatePdf against a fresh database. With drawings, it saves a PDF named
 * after the transmittal code on the Desktop and records the transmittal and its drawings. With an
 * empty drawing list, it writes neither.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BraraVel.Tests
{
    [Trait(TestDatabase.Trait, "sqlite")]
    public class TransmittalTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() { db.Dispose(); }

        private static pdfData letter(string code, Dictionary<string, string> drawings)
        {
            // The Transmittal row is later checked for project 7 and user 3.
            return new pdfData { transmittalCode = code, dateWithMonthName = "14 December 2026", dwgNoAndDescs = drawings, user = "Ayse Kaya", projectId = 7, userId = 3 };
        }

        [Fact]
        public void GeneratePdfWritesTheLetterAndRecordsTheTransmittal()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "TR-TEST-001.pdf");
            // Removes a file that an earlier run may have left.
            File.Delete(file);
            var drawings = new Dictionary<string, string> { { "VD-101", "General arrangement" }, { "VD-102", "Deck plan" } };

            var seen = Dialogs.Answer("OK", () => csPdfGenerator.generatePdf(letter("TR-TEST-001", drawings)));

            Assert.Contains("PDF saved to desktop and database!", seen);
            using (var pdf = PdfSharp.Pdf.IO.PdfReader.Open(file, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
                Assert.True(pdf.PageCount >= 1);
            Assert.Equal(1L, db.Scalar("scheduleClient", "SELECT COUNT(*) FROM [Transmittal] WHERE [RefCode] = 'TR-TEST-001' AND [ProjectID] = 7 AND [UserID] = 3"));
            // Drawings come back in insert order as description|number pairs, matching the
            // dictionary's order.
            Assert.Equal("General arrangement|VD-101,Deck plan|VD-102", db.Scalar("scheduleClient",
                "SELECT group_concat([Name] || '|' || [No]) FROM (SELECT * FROM [TransmittalDwg] d JOIN [Transmittal] t ON t.[ID] = d.[TransmittalID] ORDER BY d.[ID])"));
            File.Delete(file);
        }

        [Fact]
        public void AnEmptyDrawingListWritesNothing()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "TR-TEST-002.pdf");
            csPdfGenerator.generatePdf(letter("TR-TEST-002", new Dictionary<string, string>()));
            // An empty drawing list produces neither a file nor a Transmittal row.
            Assert.False(File.Exists(file));
            Assert.Equal(0L, db.Scalar("scheduleClient", "SELECT COUNT(*) FROM [Transmittal]"));
        }
    }
}
