using System;

namespace Reporter.App
{
    public static class ImportCommand
    {
        public static int Run(string exportFile) { throw new NotImplementedException(); }
    }
}
