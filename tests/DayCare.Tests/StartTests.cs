/*
 * Tests start-up pieces against the test database: the reference lists loaded by TestDb.Reset, the
 * reading of a settings file through Global.Config, and user lookup. It also declares the "db"
 * collection, which keeps every test placed in it from running in parallel with the others.
 */
using System.IO;
using Xunit;

[Collection("db")]
public class StartTests
{
    [Fact]
    public void ReferenceListsLoadFromTheDatabase()
    {
        TestDb.Reset("insert into county(name) values ('Fulton'),('Cobb');",
                     "insert into cancel_reasons(code,name,mcode) values ('HOS','In hospital',3);");
        Assert.Equal(new[] { "Fulton", "Cobb" }, County.Items.ConvertAll(i => i.Name));
        CancelReason r = CancelReason.Find("HOS");
        Assert.Equal("HOS - In hospital", r.FullName);
        // Looking a reason up by its Id gives back the very instance found by its code.
        Assert.Same(r, CancelReason.Find(r.Id));
    }

    [Fact]
    public void ReconfigReadsTheSettingsFile()
    {
        string path = Path.GetTempFileName();
        // The file mixes key case, gives one color by name and one as r,g,b, and has a line
        // without "=".
        File.WriteAllLines(path, new[] { "Server=db.local", "database=other", "password=secret", "billingpath=/tmp/robot",
                                         "visitedbgcolor=Blue", "invalidfcolor=1,2,3", "no line" });
        string old = Global.Config.Path;
        try
        {
            Global.Config.Path = path;
            Global.Config.Reconfig();
            Assert.Equal("db.local", DBUtils.Server);
            Assert.Equal("other", DBUtils.DataBase);
            Assert.Equal("secret", DBUtils.Password);
            Assert.Equal("/tmp/robot", WebRobotRequest.BillingPath);
            Assert.Equal(System.Drawing.Color.Blue, Global.Config.VisitedBGColor);
            Assert.Equal(System.Drawing.Color.FromArgb(1, 2, 3), Global.Config.InvalidFColor);
        }
        finally
        {
            // Reloading the old file puts the statics back, and DataBase is then reset to the test
            // name, as TestDb's static constructor does after its own Reconfig.
            Global.Config.Path = old;
            Global.Config.Reconfig();
            DBUtils.DataBase = TestDb.Name;
        }
    }

    [Fact]
    public void UnknownUserIsNotFound()
    {
        TestDb.Reset();
        Assert.NotNull(CMN.User.Find("admin"));
        Assert.Null(CMN.User.Find("nobody"));
    }
}

[CollectionDefinition("db", DisableParallelization = true)]
public class DbCollection
{
}
