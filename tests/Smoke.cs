using Xunit;
public class Smoke
{
    [Fact]
    public void Starts()
    {
        Host.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString()));
        Host.Wait(8);
        Assert.Contains("coinPanelText: \"150\"", Host.Look());
    }
}
