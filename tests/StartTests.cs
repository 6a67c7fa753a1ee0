/*
 * Checks the first screens of a phone with no preferences: the privacy policy page with its web
 * view, and what accepting or refusing it does.
 */
using Xunit;

namespace Brilenor.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsThePrivacyPolicy()
        {
            var phone = new TestPhone();
            string screen = phone.Run("ems", "expect [接受]");
            Assert.Contains("[PrivacyPolicyPage]", screen);
            Assert.Contains("web ", screen);
        }

        [Fact]
        public void AcceptingThePolicyIsKeptAndRefusingClosesTheApp()
        {
            var phone = new TestPhone();
            // Acceptance is kept in the phone's data, so the next start goes straight to the
            // settings page.
            phone.Run("ems", "expect [接受]", "tap 接受", "expect [SettingPage]");
            Assert.Contains("[SettingPage]", phone.Run("ems", "expect [SettingPage]"));

            var other = new TestPhone();
            Assert.Contains("(the app has closed)", other.Run("ems", "expect [接受]", "tap 拒绝并退出"));
        }
    }
}
