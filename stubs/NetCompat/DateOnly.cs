// Stand-in for .NET 8's System.DateOnly and System.TimeOnly, which net48 (and Mono) lack.
// Only the members that Velnerio's files call.
using System.Globalization;

namespace System
{
    public readonly struct DateOnly : IComparable<DateOnly>, IEquatable<DateOnly>, IComparable, IFormattable
    {
        private readonly DateTime _date;

        public DateOnly(int year, int month, int day) { _date = new DateTime(year, month, day); }
        private DateOnly(DateTime date) { _date = date.Date; }

        public static DateOnly MinValue => new DateOnly(DateTime.MinValue);
        public static DateOnly MaxValue => new DateOnly(DateTime.MaxValue);

        public int Year => _date.Year;
        public int Month => _date.Month;
        public int Day => _date.Day;
        public DayOfWeek DayOfWeek => _date.DayOfWeek;
        public int DayOfYear => _date.DayOfYear;

        public static DateOnly FromDateTime(DateTime dateTime) => new DateOnly(dateTime);
        /// <summary>
        /// Keeps the Kind of the DateTime it was made from, while .NET's DateOnly.ToDateTime
        /// returns an Unspecified one.
        /// </summary>
        public DateTime ToDateTime(TimeOnly time) => _date.Add(time.ToTimeSpan());

        public DateOnly AddDays(int value) => new DateOnly(_date.AddDays(value));
        public DateOnly AddMonths(int value) => new DateOnly(_date.AddMonths(value));
        public DateOnly AddYears(int value) => new DateOnly(_date.AddYears(value));

        public static DateOnly Parse(string s) => new DateOnly(DateTime.Parse(s));
        public static DateOnly Parse(string s, IFormatProvider provider) => new DateOnly(DateTime.Parse(s, provider));
        public static DateOnly ParseExact(string s, string format, IFormatProvider provider) => new DateOnly(DateTime.ParseExact(s, format, provider));

        public override string ToString() => _date.ToString("d");
        public string ToString(string format) => _date.ToString(format);
        public string ToString(IFormatProvider provider) => _date.ToString("d", provider);
        public string ToString(string format, IFormatProvider provider) => _date.ToString(format, provider);

        public int CompareTo(DateOnly other) => _date.CompareTo(other._date);
        /// <summary>
        /// Any other object gives 1 here; .NET's DateOnly gives 1 only for null and throws
        /// ArgumentException for other types.
        /// </summary>
        public int CompareTo(object obj) => obj is DateOnly d ? CompareTo(d) : 1;
        public bool Equals(DateOnly other) => _date == other._date;
        public override bool Equals(object obj) => obj is DateOnly d && Equals(d);
        public override int GetHashCode() => _date.GetHashCode();

        public static bool operator ==(DateOnly a, DateOnly b) => a._date == b._date;
        public static bool operator !=(DateOnly a, DateOnly b) => a._date != b._date;
        public static bool operator <(DateOnly a, DateOnly b) => a._date < b._date;
        public static bool operator >(DateOnly a, DateOnly b) => a._date > b._date;
        public static bool operator <=(DateOnly a, DateOnly b) => a._date <= b._date;
        public static bool operator >=(DateOnly a, DateOnly b) => a._date >= b._date;
    }

    public readonly struct TimeOnly
    {
        private readonly TimeSpan _time;

        /// <summary>
        /// Out-of-range parts roll over here (hour 25 is accepted), unlike .NET's TimeOnly, which
        /// throws.
        /// </summary>
        public TimeOnly(int hour, int minute, int second = 0) { _time = new TimeSpan(hour, minute, second); }
        private TimeOnly(TimeSpan time) { _time = time; }

        public static TimeOnly MinValue => new TimeOnly(TimeSpan.Zero);
        public static TimeOnly MaxValue => new TimeOnly(TimeSpan.FromTicks(TimeSpan.TicksPerDay - 1));

        public TimeSpan ToTimeSpan() => _time;
        public override string ToString() => _time.ToString();
    }
}
