/*
 * Shared opening and closing times of day as hh:mm:ss strings.
 */
namespace Obteza.TimeShifts
{
    public static class TimeShiftsSharedConsts
    {
        public const string HoursClose = "00:00:00";

        public const string HoursOpen = "07:00:00";
    }
}
