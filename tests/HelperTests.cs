using Xunit;

public class HelperTests
{
    [Fact]
    public void DesRoundTripWithTheSiteKey()
    {
        string stored = DESHelper.EncryptDES("s3cret-密码", LDBcon.crppwd);
        Assert.NotEqual("s3cret-密码", stored);
        Assert.Equal("s3cret-密码", DESHelper.DecryptDES(stored, LDBcon.crppwd));
        // a key too short to encrypt with fails instead of giving the text back as if encrypted
        Assert.ThrowsAny<System.Exception>(() => DESHelper.EncryptDES("s3cret-密码", "short"));
    }

    [Fact]
    public void DesDecryptGivesBackTextThatIsNotCipher()
    {
        Assert.Equal("plain", DESHelper.DecryptDES("plain", LDBcon.crppwd));
    }

    [Fact]
    public void FenYeCountsPartialLastPage()
    {
        Assert.Equal(3, new FenYe(10, 21, 1).Pagecount);
        Assert.Equal(2, new FenYe(10, 20, 1).Pagecount);
    }
}
