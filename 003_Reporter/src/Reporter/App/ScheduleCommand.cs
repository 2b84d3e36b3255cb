using System;

namespace Reporter.App
{
    public static class ScheduleCommand
    {
        public static int Run(string scheduleId) { throw new NotImplementedException(); }
    }
}
