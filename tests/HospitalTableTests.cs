/*
 * Loads discharges, builds the hospital lookup from two stored SQL rules, then drives the hospital
 * table screen and the hospital file loader and reads their results back through private members.
 * The test checks that a name edited on screen is saved and marked as edited by the user. It then
 * checks that a later file load keeps that name, reports its counts, and adds the new hospitals.
 * The Database object is shared with the other classes in the "Database" collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace QUALANIX.Tests
{
    [Collection("Database")]
    public class HospitalTableTests
    {
        private readonly Database db;

        public HospitalTableTests(Database db)
        {
            this.db = db;
        }

        private static HospitalEditor Editor(WEditHospitalTable screen, string hospid)
        {
            // Searches only one level of child controls. SingleOrDefault gives null when no editor
            // has that ID, and throws when two editors have it.
            return screen.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<HospitalEditor>())
                .SingleOrDefault(he => he.Hospid.Text == hospid);
        }

        private static object Member(object screen, string name)
        {
            // Reads a private instance field by name. A renamed field makes GetField return null,
            // and the call then throws.
            return screen.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        }

        [Fact]
        public void HospitalTableListsLoadedHospitalsSavesARenameAndLoadsAFile()
        {
            // After a load, the summary rules that RunIndicators runs add the hospitals of the data.
            db.Sql(File.ReadAllText(Path.Combine(Database.Root, "tests/data/discharges.sql")));
            // The table is emptied so that its rows come only from the two rules run next.
            db.Sql("DELETE lookup_hospital");
            // Runs the SQL text stored in indicator_sql, sort order 350 first and then 351.
            db.Sql((string)db.Sql("SELECT sql FROM indicator_sql WHERE sort_order = 350"));
            db.Sql((string)db.Sql("SELECT sql FROM indicator_sql WHERE sort_order = 351"));

            WEditHospitalTable screen = new WEditHospitalTable();
            Assert.Equal("6", Editor(screen, "H001").NumDischarges.Text);
            Assert.Equal("6", Editor(screen, "H002").NumDischarges.Text);
            Editor(screen, "H001").HospName.Text = "Alder General";
            // Saving here must set user_edited; the file load later keeps H001's name.
            screen.CompleteScreen();
            screen.Dispose();
            Assert.Equal("Y", db.Sql("SELECT user_edited FROM lookup_hospital WHERE hospid = 'H001'"));

            screen = new WEditHospitalTable();
            Assert.Equal("Alder General", Editor(screen, "H001").HospName.Text);
            screen.Dispose();

            // H001 (edited by the user, kept), H002 (a county not in lookup_county), H003 (new), and
            // two new ones: H004 with a lone quote in its name, H005 on the line after it.
            string file = Path.Combine(Path.GetTempPath(), "qi_hospitals_" + Guid.NewGuid().ToString("N") + ".csv");
            // TrimEnd drops the file's trailing newline, so the appended H004 and H005 lines start
            // on lines of their own.
            File.WriteAllText(file, File.ReadAllText(Path.Combine(Database.Root, "tests/data/hospitals.csv")).TrimEnd()
                + "\nH004, 99005, Dogwood \"Clinic\nH005, 99001, Elm Hospital\n");
            WLoadHospitals load = new WLoadHospitals();
            ((TextBox)Member(load, "Filename")).Text = file;
            ((CheckBox)Member(load, "LoadEntireFile")).Checked = true;
            // The private click handler is called directly, with a null sender, so the form is
            // never shown.
            typeof(WLoadHospitals).GetMethod("LoadFileButton_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(load, new object[] { null, EventArgs.Empty });
            Assert.Equal("Finished reading file.  1 updated, 3 inserted, 1 skipped", ((Label)Member(load, "StatusArea")).Text);
            load.Dispose();
            File.Delete(file);

            screen = new WEditHospitalTable();
            Assert.Equal("Alder General", Editor(screen, "H001").HospName.Text);
            Assert.Equal("Birch Memorial", Editor(screen, "H002").HospName.Text);
            // H002's county code has no match in lookup_county, so the screen shows "Unknown".
            Assert.Equal("Unknown", Editor(screen, "H002").CountyName.Text);
            Assert.Equal("Cedar County", Editor(screen, "H003").CountyName.Text);
            Assert.Equal("0", Editor(screen, "H003").NumDischarges.Text);
            Assert.Equal("Elm Hospital", Editor(screen, "H005").HospName.Text);
            screen.Dispose();
        }
    }
}
