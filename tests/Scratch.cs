// Gives each test a new, empty working directory, where the code's Windows paths are plain names
// (see JOBS.md, 'Paths on Linux'). The tests share the process's working directory, so they run
// one at a time.
using System;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class Scratch
    {
        protected Scratch()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vg_tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
        }
    }
}
