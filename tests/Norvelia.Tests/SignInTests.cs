using System.Collections.Generic;
using Xunit;

namespace Norvelia.Tests
{
    public class SignInTests
    {
        [Fact]
        public void NewDevice_ShowsTheLoginScreen()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> screens = run.Play("wait 400", "screens");

                Assert.Contains("LoginMenu/Panel_Startup/LoginNowButton", screens[0]);
            }
        }
    }
}
