/*
 * Checks that the anonymous portal home has no unreplaced placeholders, links the six categories
 * and offers the sign-in form.
 */
using Xunit;

namespace Site.Tests
{
    public class HomeTests
    {
        [Fact]
        public void PortalHomeShowsCategoriesAndSignInForm()
        {
            string Html = new Browser().Get("");
            Browser.Clean(Html);
            foreach (string Category in new[] { "公告", "相册", "音乐", "视频", "文档", "软件" })
                Assert.Contains(">" + Category + "</a>", Html);
            Assert.Contains("Main/Member/SignIned.aspx", Html);
            // The form must carry an uppercase hex VerityId.
            Assert.Matches("name=\"VerityId\" value=\"[0-9A-F]+\"", Html);
        }
    }
}
