/*
 * Unit tests that call the shared library's ticket encryption and pager directly, not through the
 * site.
 */
extern alias lib;
using lib::Belsalia;
using lib::Belsalia.Data;
using Xunit;

namespace Site.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void TicketSurvivesEncryptionAndATamperedOneIsEmpty()
        {
            string Ticket = "1,2,True,True,True,True";
            string Cipher = Security.Encrypt(Ticket);
            Assert.Equal(Ticket, Security.Decrypt(Cipher));
            Assert.Equal(Cipher, Security.Encrypt(Ticket, null));
            // Flipping the first cipher character between 0 and 1 must make decryption return an
            // empty string.
            Assert.Equal("", Security.Decrypt((Cipher[0] == '0' ? "1" : "0") + Cipher.Substring(1)));
            Assert.Equal("", Security.Decrypt(""));
        }

        [Fact]
        public void PagerMarksPreviousNextAndGaps()
        {
            SDataSet Data = new SDataSet { RecordCount = 100 };
            // For page 5 the result starts with previous page 4 and ends with next page 6. Between
            // them come 1, the window 3 to 7 and 10, with -2 marking each gap. A -1 means there is
            // no previous or no next page.
            Assert.Equal(new[] { 4, 1, -2, 3, 4, 5, 6, 7, -2, 10, 6 }, Data.GetPages(5, 10));
            Assert.Equal(new[] { -1, 1, 2, 3, -2, 10, 2 }, Data.GetPages(0, 10));
            Assert.Equal(new[] { 9, 1, -2, 8, 9, 10, -1 }, Data.GetPages(10, 10));
            Assert.Equal(new[] { -1, 1, -1 }, new SDataSet().GetPages(1, 10));
        }
    }
}
