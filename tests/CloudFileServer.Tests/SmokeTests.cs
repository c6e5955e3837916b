using Xunit;
namespace CloudFileServer.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void SignsIn()
        {
            SignIn.As();
            Assert.NotNull(Global.CryptPassword);
            Assert.Equal("user01", Global.UserDto.Id);
        }
    }
}
