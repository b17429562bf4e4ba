namespace TestDBConnection
{
    using System;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Tests against the stand-in
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Points the program at the stand-in
        /// </summary>
        public ProgramTests()
        {
            Environment.SetEnvironmentVariable("SIGNALS_DB", "Server=tcp:127.0.0.1;Initial Catalog=MoeDatabase;User ID=sa;Password=stub;Encrypt=False");
        }

        /// <summary>
        /// Main prints the count
        /// </summary>
        [Fact]
        public void MainPrintsCount()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { null });
            Assert.Contains("Total of 3 signals data retrieved", output.ToString());
        }

        /// <summary>
        /// An error gives an empty view
        /// </summary>
        [Fact]
        public void ErrorGivesEmptyView()
        {
            Assert.Empty(Program.LoadData("SELECT * FROM Missing"));
        }
    }
}
