using System;
using System.IO;
using Device;
using Xunit;

namespace Brilenor.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsThePrivacyPolicy()
        {
            string data = Path.Combine(Path.GetTempPath(), "brilenor-test-" + Guid.NewGuid().ToString("N"));
            var phone = Phone.Start("ems", data);
            Assert.True(phone.WaitUntil(p => p.Page is Brilenor.Ems.Mobile.PrivacyPolicyPage), phone.Render());
        }
    }
}
