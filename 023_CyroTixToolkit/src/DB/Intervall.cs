using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Toolkit.DB {
    
    /// <summary>
    /// Verwaltet und speichert Zeiträume, welche auf zwei Integerwerten basieren.
    /// </summary>
    [Serializable, TypeConverter(typeof(IntervallTypeConverter))]
    public struct Intervall : IComparable<Intervall>, IComparable, IEquatable<Intervall>, IConvertible {

        /// <summary>
        /// Takes the culture's separator string; the public property converts it to a char, which
        /// fails if a culture uses a separator longer than one character.
        /// </summary>
        private static string TimeSeperator(DateTimeFormatInfo dtInfo) => 
            dtInfo.TimeSeparator;

        /// <summary>
        /// Liefert das für die Thread-gebundene Sprache eingestellte Trennzeichen für Uhrzeiten.
        /// </summary>
        public static char TimeSeparator => 
            Convert.ToChar(TimeSeperator(SecurityToken.FromThread() == null
                ? CultureInfo.CurrentCulture.DateTimeFormat
                : SecurityToken.FromThread().CultureInfo.DateTimeFormat));

        /// <summary>
        /// Ruft die in diesem Intervall verwaltete Anzahl an Stunden ab.
        /// </summary>
        [XmlIgnore]
        public int Hours { get; private set; }

        /// <summary>
        /// Ruft die in diesem Intervall verwaltete Anzahl an Minuten ab.
        /// </summary>
        [XmlIgnore]
        public int Minutes { get; private set; }


        /// <summary>
        /// Erstellt eine neue Instanz des Intervall-Typs.
        /// </summary>
        /// <param name="min">Anzahl der zu verwaltenden Minuten.</param>
        public Intervall(double min) : this() => 
            this.TotalMinutes = (int)min;

        /// <summary>
        /// Erstellt eine neue Instanz des Intervall-Typs.
        /// </summary>
        /// <param name="value">Zeitpunkt in Textform: "hh:mm" oder "h:m" oder Anzahl Minuten.</param>
        public Intervall(string value): this() {
            // Null or empty input leaves the default value of zero hours and zero minutes.
            if(string.IsNullOrEmpty(value)) return;
            // Any parse failure is swallowed, so malformed text yields whatever fields were set
            // before the failure, usually zero.
            try {
                if(value.Contains(TimeSeparator.ToString(CultureInfo.InvariantCulture))) {
                    string[] timeSegments = value.Split(TimeSeparator);
                    // The AM/PM marker is looked for only in the part after the separator, e.g.
                    // "7:30 pm" gives 19 hours and 30 minutes.
                    if(timeSegments[1].ToLower().Contains("pm")) {
                        int h = int.Parse(timeSegments[0]);
                        if(h == 12) {
                            this.Hours = 12;
                        } else {
                            // An hour above 12 with a "pm" marker is taken as already in 24-hour
                            // form, so "14:00 pm" gives 2, not 26.
                            this.Hours = string.IsNullOrEmpty(timeSegments[0]) ? 0 : h > 12 ? h - 12 : h + 12;
                        }
                    } else if(timeSegments[1].ToLower().Contains("am")) {
                        int h = int.Parse(timeSegments[0]);
                        // With "am", any hour above 12 is capped at 12, and 12 am maps to
                        // midnight, hour 0.
                        if(h > 12) {
                            this.Hours = 12;
                        } else if(h == 12) {
                            this.Hours = 0;
                        } else {
                            this.Hours = h;
                        }
                    } else {
                        this.Hours = string.IsNullOrEmpty(timeSegments[0]) ? 0 : int.Parse(timeSegments[0]);
                    }
                    // The markers are stripped before the minutes are parsed, so "30 pm" becomes
                    // "30".
                    string m = timeSegments[1].ToLower().Replace("am", "").Replace("pm", "").Trim();
                    this.Minutes = string.IsNullOrEmpty(m) ? 0 : int.Parse(m);
                } else {
                    // Plain text without a separator is read as a total minute count, e.g. "90"
                    // gives 1 hour 30 minutes.
                    this.TotalMinutes = int.Parse(value);
                }
            } catch { }
        }

        /// <summary>
        /// Erstellt eine neue Instanz des Intervall-Typs.
        /// </summary>
        /// <param name="hours">Anzahl der zu verwaltenden Stunden.</param>
        /// <param name="minutes">Anzahl der zu verwaltenden Minuten.</param>
        public Intervall(int hours, int minutes) : this() {
            // The values are stored as given, without normalising; minutes of 60 or more stay as
            // they are.
            this.Hours = hours;
            this.Minutes = minutes;
        }

        /// <summary>
        /// Erstellt eine neue Instanz des Intervall-Typs.
        /// </summary>
        /// <param name="timeDate">Anzahl der zu verwaltenden Stunden und Minuten im Wertebereich des C#/.NET-gewohnten DateTime-Basistyps.</param>
        public Intervall(DateTime timeDate) : this() {
            // The distance from DateTime.MinValue counts whole days as 24 hours each, so the date
            // part adds to the hours; seconds are dropped.
            var delta = timeDate.Subtract(DateTime.MinValue);
            this.Hours = delta.Hours + delta.Days * 24;
            this.Minutes = delta.Minutes;
        }

        /// <summary>
        /// Erstellt eine neue Instanz des Intervall-Typs.
        /// ACHTUNG: Inhalt des Timespan-Objektes wird auf Minutenbasis abgerundet, -60s entspricht als -1, + 30s entspricht 0.
        /// </summary>
        /// <param name="timeSpan">Wert der zu übertragenden Zeitspanne.</param>
        public Intervall(TimeSpan timeSpan) : this(timeSpan.TotalMinutes) { }


        /// <summary>
        /// die in diesem Intervall verwaltete Dauer, ausgedrückt als ganze Minuten.
        /// </summary>
        public int TotalMinutes {
            get {
                // The sign is taken from whichever field is negative and applied to the combined
                // magnitude, e.g. -1 h 30 min gives -90.
                return (Math.Abs(this.Minutes) + Math.Abs(this.Hours) * 60) * ((this.Hours < 0 || this.Minutes < 0) ? -1 : 1);
            }

            set {
                // Minutes are kept non-negative and the sign stays with the hours, e.g. -90
                // gives hours -1, minutes 30; below one hour the minutes carry the sign, e.g. -30
                // gives hours 0, minutes -30.
                this.Minutes = value / 60 == 0 ? value : Math.Abs(value % 60);
                this.Hours = value / 60;
            }
        }

        /// <summary>
        /// die in diesem Intervall verwaltete Dauer, ausgedrückt als ganze Sekunden.
        /// </summary>
        public int TotalSeconds => ((Math.Abs(this.Minutes) + Math.Abs(this.Hours) * 60)
                                       * ((this.Hours < 0 || this.Minutes < 0) ? -1 : 1)) * 60;

        /// <summary>
        /// stellt diesen Intervall in einer <see cref="TimeSpan"/>-Instanz dar.
        /// </summary>
        public TimeSpan AsTimeSpan => TimeSpan.FromMinutes(this.TotalMinutes);


        /// <summary>
        /// Vergleicht das übergebene Objekt mit diesem Intervall und gibt Aufschluß darüber, 
        /// in welchem relativen Verhältnis diese beiden zueinander stehen.
        /// </summary>
        /// <param name="o">Ein zu vergleichender Typ.</param>
        /// <returns>-1 wenn kleiner oder anderer Typ, 0 wenn gleich, 1 wenn größer.</returns>
        public int CompareTo(object o) {
            // Any other type, null excepted, compares as smaller; a null argument throws on
            // GetType.
            if(o.GetType().FullName != this.GetType().FullName) return -1;
            return this.CompareTo((Intervall)o);
        }

        /// <summary>
        /// Vergleicht den übergebenen Intervall mit diesem Intervall anhand von Stunden und Minuten.
        /// </summary>
        /// <param name="o">Ein zu vergleichender Intervall.</param>
        /// <returns>negativ wenn kleiner, 0 wenn gleich, positiv wenn größer.</returns>
        public int CompareTo(Intervall o) {
            // Compares field by field, unlike the operators, which compare TotalMinutes; the two
            // agree only for normalised values.
            if(this.Hours == o.Hours) return this.Minutes.CompareTo(o.Minutes);
            return this.Hours.CompareTo(o.Hours);
        }
        
        /// <summary>
        /// Erstellt einen Schlüssel aus diesem Intervall zur effizienten Speicherung innerhalb von Bäumen und Mengen.
        /// </summary>
        /// <returns>Wert des Schlüssels</returns>
        public override int GetHashCode() => this.TotalMinutes;

        /// <summary>
        /// Überprüft, ob das angegebene Objekt <paramref name="obj"/> ein gleichwertiger Intervall ist.
        /// </summary>
        /// <param name="obj">Ein zu vergleichender Typ.</param>
        /// <returns>true, wenn beide gleich sind, andernfalls false.</returns>
        public override bool Equals(object obj) => (obj is Intervall && this.CompareTo(obj) == 0);

        /// <summary>
        /// Equality goes through CompareTo, so two unnormalised values with the same total, e.g.
        /// 1:00 and 0:60, are not equal here but are equal under ==.
        /// </summary>
        bool IEquatable<Intervall>.Equals(Intervall other) => (this.CompareTo(other) == 0);


        /// <summary>
        /// Überprüft, ob dieser Intervall einer anderen Instanz dieses Typens relativ zeitlich entspricht.
        /// </summary>
        /// <param name="left">Linke Seite.</param>
        /// <param name="right">Rechte Seite.</param>
        /// <returns>true, wenn beide Objekte gleich sind, andernfalls false.</returns>
        public static bool operator ==(Intervall left, Intervall right) => (left.TotalMinutes == right.TotalMinutes);

        /// <summary>
        /// Überprüft, ob dieser Intervall einer anderen Instanz dieses Typens relativ zeitlich <b>nicht</b> entspricht.
        /// </summary> 
        /// <param name="left">Linke Seite.</param>
        /// <param name="right">Rechte Seite.</param>
        /// <returns>False, wenn beide Objekte gleich sind, andernfalls true.</returns>
        public static bool operator !=(Intervall left, Intervall right) => !(left.TotalMinutes == right.TotalMinutes);


        /// <summary>
        /// Überprüft, ob dieser Intervall kleiner einer anderen Instanz dieses Typens ist.
        /// </summary>
        /// <param name="left">Linke Seite.</param>
        /// <param name="right">Rechte Seite.</param>
        /// <returns>true, wenn linke Seite kleiner als rechte ist, andernfalls false.</returns>
        public static bool operator <(Intervall left, Intervall right) => (left.TotalMinutes < right.TotalMinutes);

        /// <summary>
        /// Überprüft, ob dieser Intervall größer einer anderen Instanz dieses Typens ist.
        /// </summary>
        /// <param name="left">Linke Seite.</param>
        /// <param name="right">Rechte Seite.</param>
        /// <returns>true, wenn linke Seite größer als rechte ist, andernfalls false.</returns>
        public static bool operator >(Intervall left, Intervall right) => (left.TotalMinutes > right.TotalMinutes);


        /// <summary>
        /// Überprüft, ob dieser Intervall kleiner oder gleich einer anderen Instanz dieses Typens ist.
        /// </summary>
        /// <param name="left">Linke Seite.</param>
        /// <param name="right">Rechte Seite.</param>
        /// <returns>true, wenn linke Seite kleiner als rechte oder gleich ist, andernfalls false.</returns>
        public static bool operator <=(Intervall left, Intervall right) => (left.TotalMinutes <= right.TotalMinutes);

        /// <summary>
        /// Überprüft, ob dieser Intervall größer oder gleich einer anderen Instanz dieses Typens ist.
        /// </summary>
        /// <param name="left">Linke Seite.</param>
        /// <param name="right">Rechte Seite.</param>
        /// <returns>true, wenn linke Seite größer als rechte oder gleich ist, andernfalls false.</returns>
        public static bool operator >=(Intervall left, Intervall right) => (left.TotalMinutes >= right.TotalMinutes);


        /// <summary>
        /// Addiert diesen Intervall zum übergebenen <see cref="DateTime"/>-Objekt und liefert dieses an aufrufende Instanz.
        /// </summary>
        /// <param name="dt">Datum, auf welches addiert wird.</param>
        /// <returns>neue Instanz des veränderten <see cref="DateTime"/>-Objektes</returns>
        public DateTime Combine(DateTime dt) {
            // The signed total is added, so a negative value moves the date backwards.
            dt = dt.AddMinutes(this.TotalMinutes);
            return dt;
        }


        /// <summary>
        /// Liefert diesen Intervall, formatiert als "hh:mm".
        /// </summary>
        /// <returns>formatierter Intervall.</returns>
        public override string ToString() => this.Hours.ToString("00") + ":" + this.Minutes.ToString("00");

        /// <summary>
        /// Parses numbers, minute counts or "h:m" text into a value; returns false with a zero
        /// value when that fails.
        /// </summary>
        public static bool TryParse(object val, out Intervall retVal) {
            if(val is decimal) {
                // Fractional numbers are floored to whole minutes before being turned into text,
                // e.g. 12.9 becomes 12.
                val = Math.Floor((decimal) val);
            } else if(val is double) {
                val = Math.Floor((double) val);
            }
            string val2 = val?.ToString() ?? string.Empty;
            if(string.IsNullOrEmpty(val2)) {
                retVal = new Intervall();
                return false;
            }
            int total;
            // Only a colon is accepted here, whatever the culture's separator.
            if(val2.Contains(":")) {
                string part1 = val2.Head(':');
                string part2 = val2.Tail(':');
                int hours, minutes;
                if(int.TryParse(part1, out hours) && int.TryParse(part2, out minutes)) {
                    // Limits the total to 35791394 h 7 min, which is int.MaxValue minutes divided
                    // into hours and minutes, so TotalMinutes cannot overflow.
                    if(minutes < 60 && (hours < 35791394 || (hours == 35791394 && minutes <= 7))) {
                        retVal = new Intervall(hours, minutes);
                        return true;
                    }
                }
                retVal = new Intervall();
                return false;
            }
            if(int.TryParse(val2, out total)) {
                retVal = new Intervall(total);
                return true;
            }
            retVal = new Intervall();
            return false;
        }

        public TypeCode GetTypeCode() => TypeCode.Object;
        public bool ToBoolean(IFormatProvider provider) => true;
        public char ToChar(IFormatProvider provider) => '\0';
        public sbyte ToSByte(IFormatProvider provider) => 0;
        public byte ToByte(IFormatProvider provider) => 0;
        /// <summary>
        /// The narrowing casts are unchecked and wrap for totals outside the target range.
        /// </summary>
        public short ToInt16(IFormatProvider provider) => (short) this.TotalMinutes;
        public ushort ToUInt16(IFormatProvider provider) => (ushort) this.TotalMinutes;
        public int ToInt32(IFormatProvider provider) => this.TotalMinutes;
        public uint ToUInt32(IFormatProvider provider) => (uint) this.TotalMinutes;
        public long ToInt64(IFormatProvider provider) => this.TotalMinutes;
        public ulong ToUInt64(IFormatProvider provider) => (ulong) this.TotalMinutes;

        public float ToSingle(IFormatProvider provider) => this.TotalMinutes;
        public double ToDouble(IFormatProvider provider) => this.TotalMinutes;
        public decimal ToDecimal(IFormatProvider provider) => this.TotalMinutes;

        /// <summary>
        /// Hours must lie in 0 to 23 and minutes in 0 to 59, or the DateTime constructor throws.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider) => new DateTime(2000, 1, 1, this.Hours, this.Minutes, 0);

        public string ToString(IFormatProvider provider) {
            var ci = provider as CultureInfo;
            // Without a CultureInfo the colon form is used.
            if(ci == null) return this.ToString();
            return this.Hours.ToString("00") + TimeSeperator(ci.DateTimeFormat) + this.Minutes.ToString("00");
        }

        public string ToLangPattern(bool ignoreTimePattern = false) {
            // Like TimeSeparator, falls back to the current culture without a security token on
            // the thread.
            var token = SecurityToken.FromThread();
            var dtInfo = token == null ? CultureInfo.CurrentCulture.DateTimeFormat : token.CultureInfo.DateTimeFormat;
            // A 12-hour layout is used only when the culture's short time pattern has a "tt"
            // designator.
            if(!dtInfo.ShortTimePattern.Contains("tt")) return this.ToString();

            // Midnight shows as 12, and 24 stays 24, e.g. 0:15 gives "12:15 AM", 13:05 gives
            // "01:05 PM".
            var hours = this.Hours == 0 ? 12 : this.Hours;
            if(this.Hours > 12 && this.Hours != 24) {
                hours = this.Hours - 12;
            }
            var time = $"{hours:00}{TimeSeperator(dtInfo)}{this.Minutes:00}";
            // Hour 24 is shown without any designator.
            if(ignoreTimePattern || this.Hours == 24) return time;
            time += " "; 
            time += this.Hours < 12 ? dtInfo.AMDesignator : dtInfo.PMDesignator;
            return time;
        }

        public object ToType(Type conversionType, IFormatProvider provider) {
            // Returns this value for Intervall or any base type or interface it implements, and
            // null for all other targets.
            if(conversionType.IsAssignableFrom(typeof(Intervall))) return this;

            return null;
        }
    }
}
