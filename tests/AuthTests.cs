using System.Runtime.Serialization;
using AltaRo.Properties;
using OAuth2;
using Xunit;

public class AuthTests
{
    [Fact]
    public void DoAuthSavesANewTokenEachTime()
    {
        // The Chilkat unlock in the constructor is always refused here, so the test begins behind it.
        Auth auth = (Auth)FormatterServices.GetUninitializedObject(typeof(Auth));
        string before = Settings.Default.AccessToken;
        auth.doAuth();
        string first = Settings.Default.AccessToken;
        auth.doAuth();
        Assert.False(string.IsNullOrEmpty(first));
        Assert.NotEqual(before, first);
        Assert.NotEqual(first, Settings.Default.AccessToken);
    }
}
