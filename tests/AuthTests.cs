using System.Runtime.Serialization;
using AltaRo.Properties;
using OAuth2;
using Xunit;

public class AuthTests
{
    [Fact]
    public void DoAuthSavesANewTokenEachTime()
    {
        // Begins behind the Chilkat unlock in the constructor, which is always refused here.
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
