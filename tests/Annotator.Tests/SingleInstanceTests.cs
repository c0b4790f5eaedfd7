using System;
using System.Threading;
using SingleInstanceApplication;
using Xunit;

public class SingleInstanceTests
{
    [Fact]
    public void LaterLaunchHandsItsCommandLineToTheFirstExePathFirst()
    {
        string name = "AnnotatorTest" + Guid.NewGuid().ToString("N");
        string[] handed = null;
        var called = new ManualResetEventSlim();
        Assert.True(ApplicationInstanceManager.CreateSingleInstance(name, (s, a) => { handed = a.CommandLineArgs; called.Set(); }));

        // The later launch, here made from the same process: its arguments go over the IPC channel.
        Assert.False(ApplicationInstanceManager.CreateSingleInstance(name, null));
        Assert.True(called.Wait(10000));
        Assert.Equal(Environment.GetCommandLineArgs(), handed);
    }
}
