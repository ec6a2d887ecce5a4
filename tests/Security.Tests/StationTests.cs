/*
 * Exercises the card station through environment variables that choose which readers exist and
 * which card UID they see. The tests cover serial conversion, release of each card connection,
 * empty results, the light pins and switching a reader's RF field off. The constructor sets the
 * reader list before each test and Dispose clears both variables after it, since xUnit creates and
 * disposes one instance per test.
 */
using System;
using System.IO;
using meldaRen;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The station library (meldaRen) and the reader's RF control (ralveRo2lib) over the winscard
    /// and pin stand-ins.
    /// </summary>
    public class StationTests : IDisposable
    {
        public StationTests()
        {
            Environment.SetEnvironmentVariable("WINSCARD_READERS", "Other Reader;ACS ACR1252 5127 PICC");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WINSCARD_CARD_UID", null);
            Environment.SetEnvironmentVariable("WINSCARD_READERS", null);
        }

        /// <summary>
        /// Sets the card UID (null removes it), connects a new station and returns what one read
        /// gives.
        /// </summary>
        private static string ReadCard(string uid)
        {
            Environment.SetEnvironmentVariable("WINSCARD_CARD_UID", uid);
            var station = new ralveRo2Enterprise();
            Assert.True(station.Connect());
            return station.ReadCardData();
        }

        [Fact]
        public void SerialIsTheUidReadMostSignificantByteFirst()
        {
            // The expected serials are the UIDs read as one unsigned number, most significant byte
            // first. A seven-byte UID must convert as well as a four-byte one.
            Assert.Equal("3283263876", ReadCard("C3B2A184"));
            Assert.Equal("1144738493519206", ReadCard("04112233445566"));
        }

        [Fact]
        public void EveryReadReleasesTheCard()
        {
            Environment.SetEnvironmentVariable("WINSCARD_CARD_UID", "C3B2A184");
            var station = new ralveRo2Enterprise();
            Assert.True(station.Connect());
            // The reader service holds at most 1024 card connections at once.
            for (int i = 0; i < 1100; i++)
                Assert.Equal("3283263876", station.ReadCardData());
        }

        [Fact]
        public void NoCardOrNoReaderGivesNothing()
        {
            Assert.Equal("", ReadCard(null));
            // A serial shorter than four bytes is not read.
            Assert.Equal("", ReadCard("A1B2"));

            Environment.SetEnvironmentVariable("WINSCARD_READERS", null);
            var station = new ralveRo2Enterprise();
            // With the reader list removed, Connect fails, and a read after it must still return
            // an empty string.
            Assert.False(station.Connect());
            Assert.Equal("", station.ReadCardData());
        }

        [Fact]
        public void LightsSwitchTheirPins()
        {
            var station = new ralveRo2Enterprise();
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Switching off first puts the pins in a known state, and its output is then
                // discarded.
                station.setOff();
                output.GetStringBuilder().Clear();
                station.setBoth();
                // The expected lines list only pins whose state changes. Going from both to red
                // writes pin 5 off alone, so red is pin 4 and green is pin 5.
                Assert.Equal("pin 4 on|pin 5 on|", Lines(output));
                station.setRed();
                Assert.Equal("pin 5 off|", Lines(output));
                station.setGreen();
                Assert.Equal("pin 4 off|pin 5 on|", Lines(output));
                station.setOff();
                Assert.Equal("pin 5 off|", Lines(output));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        private static string Lines(StringWriter output)
        {
            // Joins the captured lines with | and empties the buffer, so each assertion sees only
            // what the last call wrote.
            var text = output.ToString().Replace(Environment.NewLine, "|");
            output.GetStringBuilder().Clear();
            return text;
        }

        [Fact]
        public void RFoffSwitchesTheFieldOfThe5127Reader()
        {
            Environment.SetEnvironmentVariable("WINSCARD_CARD_UID", "C3B2A184");
            var reader = new ralveRo2_lib.PCSC();
            try
            {
                Assert.True(new ralveRo2_lib.ralveRo2().RFoff());
                // With the field off the card no longer answers on that reader.
                Assert.True(reader.FindCardReader());
                Assert.Contains("5127", reader.CardReaderName);
                Assert.False(reader.FindCard());
            }
            finally
            {
                // Restores the field even when an assertion fails. The FindCard after it checks
                // that the card answers again.
                reader.RFModulation(true);
            }
            Assert.True(reader.FindCard());

            // Without a 5127 reader in the list, RFoff has nothing to switch and returns false.
            Environment.SetEnvironmentVariable("WINSCARD_READERS", "Other Reader");
            Assert.False(new ralveRo2_lib.ralveRo2().RFoff());
        }
    }
}
