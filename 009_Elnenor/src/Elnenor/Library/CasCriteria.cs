/*
 * Builds SQL Server and PostgreSQL WHERE-clause fragments for one metadata search condition made
 * of a field, an optional subfield, a match type and one or two values. GetCriteriaTextForSQL and
 * GetCriteriaTextForPostgreSQL join a left side that pins field IDs on the alias M with a right
 * side chosen by the field's data type; for an empty value they instead emit a NOT IN / IN
 * subquery pair over the METADATA_n table. The right-side builders turn dates, times, numbers and
 * booleans into the numeric or text forms compared against Value_Number or Value_String, and pass
 * text and full-text matching to the owning CasSearch. Builds share state: each writes
 * ValuePartString on this criterion and on an optional previous criterion, so criteria rendered in
 * order chain under the search's AND/OR logic, and some builds rewrite CriteriaType, FirstValue
 * and SecondValue. The class also orders criteria by field IDs through IComparer and copies them
 * shallowly through ICloneable.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Elnenor.Library
{
	/// <summary>
	/// One search condition: which field and subfield to match, how to match (CriteriaType), and up
	/// to two operand values. Marked for binary serialization, so any CasField and value objects it
	/// holds must be serializable as well.
	/// </summary>
	[Serializable]
    public class CasCriteria: IComparer, ICloneable
	{

        public int UnitID { get; set; }

		private object m_firstValue = null;
        public object FirstValue {
            get { return m_firstValue; }
            set { m_firstValue = value; }
		}
        public object SecondValue { get; set; }

		/// <summary>
		/// Defaults to Exact, so criteria made with the parameterless or single-field constructor
		/// are exact matches until CriteriaType is set.
		/// </summary>
		Elnenor.Library.Enums.CasCriteriaType m_criteriaType = Elnenor.Library.Enums.CasCriteriaType.Exact;
        public Elnenor.Library.Enums.CasCriteriaType CriteriaType {
            get { return m_criteriaType; }
            set { m_criteriaType = value; }
		}

        private CasField m_Field;
        public CasField Field {
            get {return m_Field;}
            set {m_Field = value;}
		}
		private CasField m_subField;
        public CasField SubField {
            get {return m_subField;}
            set {m_subField = value;}
		}

        /// <summary>
        /// Prefers SubField over Field and is null when neither is set. Its Type picks the
        /// right-side builder and its ID drives the special ID 2004 handling, so the
        /// type-dispatching right-side overloads throw a NullReferenceException when both fields
        /// are null.
        /// </summary>
        public CasField OneOfFields {
            get
            {
                if (SubField != null)
                    return SubField;
                else if (Field != null)
                    return Field;
                else return null;
            }
        }

        /// <summary>
        /// Assigns all five parts; with a null subField, OneOfFields falls back to field.
        /// </summary>
        public CasCriteria(CasField field, CasField subField, Elnenor.Library.Enums.CasCriteriaType criteriaType, object firstValue, object secondValue)
        {
            SecondValue = null;
            Field = field;
            SubField = subField;
            FirstValue = firstValue;
            SecondValue = secondValue;
            CriteriaType = criteriaType;
        }
        /// <summary>
        /// Leaves FirstValue null, so GetCriteriaText on such a criterion takes the empty-value
        /// path unless a value is set afterwards.
        /// </summary>
        public CasCriteria(CasField field)
        {
            SecondValue = null;
            this.Field = field;
        }
		
		public CasCriteria()
		{
            SecondValue = null;
        }

        /// <summary>
        /// Orders criteria by Field.ID, then by SubField.ID only when the Field IDs are equal and
        /// both sides have a SubField; operand values and CriteriaType play no part.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (x is CasCriteria && y is CasCriteria)
            {
                CasCriteria crit1 = x as CasCriteria;
                CasCriteria crit2 = y as CasCriteria;
                int exitCode = -1;

                // exitCode starts at -1, so a pair where either Field is null compares as -1
                // whatever the order of the arguments.
                if (crit1.Field != null && crit2.Field != null)
                    exitCode = crit1.Field.ID.CompareTo(crit2.Field.ID);
                // A tie on Field.ID stays 0 when either SubField is missing, e.g. Field 5 with no
                // subfield against Field 5 with subfield 7 compares equal.
                if (exitCode == 0 && crit1.SubField != null && crit2.SubField != null)
                    exitCode = crit1.SubField.ID.CompareTo(crit2.SubField.ID);
                
                return exitCode;
            }
            else if (x is int && y is int)
            {
                // Boxed ints are compared numerically, which lets the same comparer sort plain
                // integer collections.
                int i = Convert.ToInt32(x);
                int i2 = Convert.ToInt32(y);
                return i.CompareTo(i2);
            }
            // Mixed or other types all compare as 0.
            return 0;
        }

        /// <summary>
        /// DBNull.Value, as read from a database column, counts as no value just like null.
        /// </summary>
        public bool IsFirstValueNullOrDbNull()
        {
            if (FirstValue == null)
                return true;
            if (FirstValue == DBNull.Value)
                return true;

            return false;
        }

        public bool IsSecondValueNullOrDbNull()
        {
            if (SecondValue == null)
                return true;
            if (SecondValue == DBNull.Value)
                return true;

            return false;
        }

        /// <summary>
        /// Equality here means Compare returns 0, so two criteria on the same field and subfield
        /// are equal even with different values or match types.
        /// </summary>
        public bool Equals(CasCriteria obj)
        {
            return (Compare(this, obj) == 0);
        }

        /// <summary>
        /// Builds a short display text for the condition, not SQL; null values render as empty
        /// strings and the operator prefixes come from MtsSearchOperators.
        /// </summary>
        public override string ToString()
        {
            string firstVal = "";
            string secondVal = "";

            if (FirstValue != null)
                firstVal = FirstValue.ToString();
            if (SecondValue != null)
                secondVal = SecondValue.ToString();

            string op;
            switch (CriteriaType)
            {
                case Elnenor.Library.Enums.CasCriteriaType.Between:
                    // Puts the textually smaller value first using culture-sensitive string
                    // comparison, e.g. values "b" and "a" render as "a", the Between operator,
                    // then "b".
                    if (firstVal.CompareTo(secondVal) > 0)
                        op = secondVal + " " + MtsSearchOperators.Between + " " + firstVal;
                    else
                        op = firstVal + " " + MtsSearchOperators.Between + " " + secondVal;
                    break;
                // Exact and the two Contains variants show just the value, with no operator.
                case Elnenor.Library.Enums.CasCriteriaType.Exact:
                case Elnenor.Library.Enums.CasCriteriaType.Contains:
                case Elnenor.Library.Enums.CasCriteriaType.ContainsAll:
                    op = firstVal;
                    break;
                case Elnenor.Library.Enums.CasCriteriaType.Less:
                    op = MtsSearchOperators.LessThan + firstVal;
                    break;
                case Elnenor.Library.Enums.CasCriteriaType.Greater:
                    op = MtsSearchOperators.GreaterThan + firstVal;
                    break;
                case Elnenor.Library.Enums.CasCriteriaType.Not:
                    op = MtsSearchOperators.Not + firstVal;
                    break;
                // Any other match type, such as Today or EmptyOrNull, also shows the bare first
                // value.
                default:
                    op = firstVal;
                    break;
            }
            return op;
        }

        /// <summary>
        /// Converts a date operand to a tick-count string for comparison with Value_Number; null
        /// passes through as null.
        /// </summary>
        private string convertDate(object date)
        {
            if (date == null)
                return null;
             
            // A DateTime becomes its full tick count, date and time of day together, as a decimal
            // string.
            if (date is DateTime)
            {
                DateTime d = Convert.ToDateTime(date);

                d.Subtract(DateTime.Now.TimeOfDay);

                string d2 = d.Ticks.ToString();
                return d2;
            }
            else
            {
                // Lower-cased text matching the Today keyword becomes the ticks of local midnight
                // from DateTime.Now, not the database server's clock; the Time keyword becomes the
                // current local ticks.
                if (date.ToString().ToLower() == Elnenor.Library.MtsCalculatedWords.Today)
                {
                    date = DateTime.Now.Date.Ticks;
                }
                else if (date.ToString().ToLower() == Elnenor.Library.MtsCalculatedWords.Time)
                {
                    date = DateTime.Now.Ticks;
                }
                else if (!isNumericLiteral(date.ToString()))
                {
                    // Text that is neither keyword nor a number raises FormatException, which the
                    // right-side builders catch and turn into a null result.
                    throw new FormatException();
                }
            }
            
            // Numeric text is returned unchanged, so callers can pass raw tick counts as strings.
            return date.ToString();
        }

		/// <summary>
		/// Maps a match type to SQL comparison text with the values inserted verbatim, e.g. Between
		/// with "1" and "5" gives "BETWEEN 1 AND 5". Types with no branch, such as Contains or
		/// Today, fall to "= value".
		/// </summary>
		private string getOperatorString(Elnenor.Library.Enums.CasCriteriaType criteriaType,string firstValue,string secondValue)
		{
			System.Text.StringBuilder str = new System.Text.StringBuilder(8);
            if (criteriaType == Elnenor.Library.Enums.CasCriteriaType.Exact)
			{
				str.Append("= ");
				str.Append(firstValue);
			}
            else if (criteriaType == Elnenor.Library.Enums.CasCriteriaType.Between)
			{
				str.Append("BETWEEN ");
				str.Append(firstValue);
				str.Append(" AND ");
				str.Append(secondValue);
			}
            else if (criteriaType == Elnenor.Library.Enums.CasCriteriaType.Greater)
			{
				str.Append("> ");
				str.Append(firstValue);
			}
            else if (criteriaType == Elnenor.Library.Enums.CasCriteriaType.Less)
			{
				str.Append("< ");
				str.Append(firstValue);
			}
            else if (criteriaType == Elnenor.Library.Enums.CasCriteriaType.Not)
			{                
                // Not with a second value becomes a range exclusion, which the date Not path
                // relies on; without one it is a plain inequality.
                if (string.IsNullOrEmpty(secondValue))
				{
					str.Append("!= ");
					str.Append(firstValue);
				}
				else
					str.Append("NOT BETWEEN ").Append(firstValue).Append(" AND ").Append(secondValue);
			}
            else if (criteriaType == Elnenor.Library.Enums.CasCriteriaType.EmptyOrNull)
                str.Append("is null");
			else
			{
				str.Append("= ");
				str.Append(firstValue);
			}
			return str.ToString();
		}

        /// <summary>
        /// NumberStyles.Float with the invariant culture accepts a sign, a '.' decimal point, an
        /// exponent and surrounding whitespace but no thousands separators, so "-2.5e3" passes and
        /// "3,5" fails.
        /// </summary>
        private static bool isNumericLiteral(string value)
        {
            decimal parsed;
            return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed);
        }

		/// <summary>
		/// Turns a time operand into ticks: TimeSpan and CasTimeCode give their Ticks, a DateTime
		/// gives only its time of day, a string goes through TimeSpan.Parse and anything else
		/// through Convert.ToInt64. Null gives 0, and parse failures propagate to the caller's
		/// catch.
		/// </summary>
		private long convertTimeCode(object tc)
		{
			if (tc == null)
				return 0;

			long newTick;
			if (tc is TimeSpan)
				newTick = ((TimeSpan)tc).Ticks;
			else if (tc is DateTime)
				newTick = ((DateTime)tc).TimeOfDay.Ticks;
			else if (tc is CasTimeCode)
				newTick = ((CasTimeCode)tc).Ticks;
			else if (tc is string)
			{
				// For example "01:30:00" parses to 5,400 seconds, i.e. 54,000,000,000 ticks.
				return TimeSpan.Parse((string)tc).Ticks;
			}
			else
				newTick = Convert.ToInt64(tc);

			return newTick;
		}

		/// <summary>
		/// Builds the value comparison for one field type in SQL Server syntax, against the
		/// METADATA alias M. It may modify this criterion (CriteriaType, FirstValue, SecondValue,
		/// ValuePartString) and criterToBeAppended.ValuePartString, and returns null when any step
		/// throws.
		/// </summary>
		private string getRightSideStringForSQL(Elnenor.Library.Enums.CasFieldType fieldType, CasSearch ownerSearch, int languageIndex, CasCriteria criterToBeAppended)
		{
			try
			{
				System.Text.StringBuilder str = new System.Text.StringBuilder();

                // A null FirstValue throws here and so yields null; GetCriteriaTextForSQL filters
                // null and blank values before reaching this.
                string firstValue  = FirstValue.ToString();
                string secondValue = null;

                if (SecondValue != null)
                    secondValue = SecondValue.ToString();

                CasField fld = OneOfFields;
				string valuePart = null;

                // For text-type fields with the full-text engine on, the whole condition comes
                // from the full-text builder and everything below, including the ID 2004 scaling
                // and the type switch, is skipped.
                if (ownerSearch.Options.SearchFullTextEngine &&
                    (fieldType == Elnenor.Library.Enums.CasFieldType.String ||
                     fieldType == Elnenor.Library.Enums.CasFieldType.RTF ||
                     fieldType == Elnenor.Library.Enums.CasFieldType.Text))
                {
                    valuePart = ownerSearch.BuildFullTextQueryForSql(firstValue);

                    // When chaining, the previous criterion's stored full-text part and this one
                    // are joined by the search logic's enum name in parentheses, e.g. "a" and "b"
                    // under AND give "(a AND b )", and the result is written back to the previous
                    // criterion so the next one extends it.
                    if (criterToBeAppended != null)
                    {
                        if (!string.IsNullOrEmpty(criterToBeAppended.ValuePartString))
                        {
                            valuePart = "(" + criterToBeAppended.ValuePartString + " " + ownerSearch.SearchLogic.ToString() + " " + valuePart + " )";
                        }

                        criterToBeAppended.ValuePartString = valuePart;
                    }

                    // Stored before the EmptyOrNull check below, so chaining still sees the
                    // full-text part even when the returned clause is an empty-or-null test.
                    ValuePartString = valuePart;

                    string fullTextQuery;
                    if (ownerSearch.Options.SearchFullTextThesaurus)
                        fullTextQuery = "CONTAINS(M.Value_String,'" + valuePart + "') ";
                    else
                        fullTextQuery = "CONTAINS(M.Value_String,'" + valuePart + "') ";

                    // An EmptyOrNull match replaces the CONTAINS clause with a test for an empty
                    // or null Value_String.
                    if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.EmptyOrNull)
                        fullTextQuery = "M.Value_String = '' OR M.Value_String is null";

                    str.Append(fullTextQuery);
                    return str.ToString();
                }

				// For the field with ID 2004, FirstValue must be a whole number and is scaled by
				// CasStatics.DAYTICKS; a non-integer value throws and makes the result null. The
				// scaled strings feed the Number-type comparison, while the Date case below reads
				// FirstValue and SecondValue directly.
				if (fld.ID == 2004)
				{
					long addTicks = Convert.ToInt64(FirstValue) * CasStatics.DAYTICKS;
					firstValue = addTicks.ToString();

					// Exact on this field is rewritten as a one-step range: FirstValue 3 becomes
					// BETWEEN 3×DAYTICKS AND 4×DAYTICKS.
					if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Exact)
					{
                        this.CriteriaType = Elnenor.Library.Enums.CasCriteriaType.Between;
						// The rewrite is stored on the criterion itself, so later calls (for
						// example the other List sub-types) see Between with SecondValue 4 and
						// rebuild the same range.
						SecondValue = Convert.ToInt64(FirstValue) + 1;
						secondValue = (addTicks + CasStatics.DAYTICKS) + "";
					}
					else if (SecondValue != null)
						secondValue = Convert.ToInt64(SecondValue)*CasStatics.DAYTICKS + "";
				}

                switch (fieldType)
                {
                    case Elnenor.Library.Enums.CasFieldType.Boolean:
                        // A string value becomes a stored bool: empty text counts as false,
                        // "True"/"false" parse, and other text throws, yielding null. FirstValue
                        // keeps the bool afterwards.
                        if (FirstValue is string)
                        {
                            if (string.IsNullOrEmpty(FirstValue.ToString()))
                                FirstValue = false;
                    
                            FirstValue = Convert.ToBoolean(FirstValue);
                        }
                        
                        // true is matched as 1 and false as 0.
                        valuePart = "Value_Number = " + Convert.ToInt32(FirstValue).ToString();
                                                
                        break;
                    case Elnenor.Library.Enums.CasFieldType.Number:
                    case Elnenor.Library.Enums.CasFieldType.ImageList:
                    case Elnenor.Library.Enums.CasFieldType.Decimal:
                    case Elnenor.Library.Enums.CasFieldType.AutoNumber:
                        // Commas become decimal points so "3,5" reads as 3.5 in the invariant
                        // culture; "1,234.5" turns into "1.234.5", fails the check and yields
                        // null.
                        firstValue = firstValue.Replace(",", ".");
                        
                        if (secondValue != null)
                        {
                            secondValue = secondValue.Replace(",", ".");
                        }

                        // Either value failing to parse makes this type contribute nothing; in the
                        // List path appendOr then skips it.
                        if (!isNumericLiteral(firstValue) || (secondValue != null && !isNumericLiteral(secondValue)))
                            return null;

                        // For example Between with 1 and 5 gives "M.Value_Number BETWEEN 1 AND 5".
                        string operatorPart = getOperatorString(this.CriteriaType, firstValue, secondValue);
                        if (string.IsNullOrEmpty(operatorPart))
                            return null;

                        valuePart = "M.Value_Number " + operatorPart;

                        break;

                    case Elnenor.Library.Enums.CasFieldType.String:
                    case Elnenor.Library.Enums.CasFieldType.Text:
                    case Elnenor.Library.Enums.CasFieldType.RTF:
                        // Each single quote is doubled, e.g. O'Neil becomes O''Neil, the standard
                        // escape inside a SQL string literal, before CasSearch builds the text
                        // match for the given column and match type.
                        firstValue = firstValue.Replace("'", "''");
                        valuePart = ownerSearch.BuildQueryCriteriaTextForSql(firstValue, "M.Value_String", this.CriteriaType);
                        break;
                    // Dates are compared as tick counts in Value_Number; each branch appends an
                    // operator and tick values after the column name.
                    case Elnenor.Library.Enums.CasFieldType.Date:
                        valuePart = "M.Value_Number ";
                        if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Between)
                        {
                            string d11 = this.convertDate(FirstValue);
                            string d12 = this.convertDate(SecondValue);
                            
                            // Puts the smaller bound first so BETWEEN works when the dates are
                            // given in reverse; the tick strings are compared as text, which
                            // matches numeric order when both have the same number of digits.
                            if (string.Compare(d11, d12, true) > 0)
                            {
                                string temp = d12;
                                d12 = d11;
                                d11 = temp;
                            }
                            
                            valuePart += this.getOperatorString(CriteriaType, d11, d12);
                        }
                        else
                        {
                            // Exact on a DateTime matches a window instead of one tick value,
                            // since stored values carry time down to the tick.
                            if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Exact)
                            {
                                if (FirstValue is DateTime)
                                {
                                    DateTime dg = Convert.ToDateTime(FirstValue);

                                    // A value with any time of day matches a window one minute
                                    // long less 128 ticks starting at dg, e.g. a value at 10:15
                                    // matches up to just before 10:16.
                                    if (dg.TimeOfDay.TotalSeconds > 0)
                                    {
                                        dg = dg.Subtract(new TimeSpan(dg.TimeOfDay.Milliseconds));
                                        DateTime dh = dg.Add(new TimeSpan(0, 1, 0));
                                        
                                        long dd1 = dg.Ticks;
                                        long dd2 = dh.Ticks-128;

                                        valuePart += this.getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Between, dd1.ToString(), dd2.ToString());
                                    }
                                    else
                                    {
                                        // A value at midnight matches its whole day: from that
                                        // midnight up to 128 ticks before the next midnight.
                                        dg = dg.Date;
                                        DateTime dh = dg.AddDays(1);

                                        long dd1 = dg.Ticks;
                                        long dd2 = dh.Date.Ticks -128;

                                        valuePart += this.getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Between, dd1.ToString(), dd2.ToString());
                                    }
                                    
                                }
                                else
                                {
                                    // A non-DateTime value goes through convertDate, so a keyword
                                    // or numeric tick text becomes an exact "=" comparison.
                                    valuePart += this.getOperatorString(this.CriteriaType, this.convertDate(FirstValue), null);
                                }
                            }
                            else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Not)
                            {
                                // Not on a DateTime excludes the span from that moment through
                                // 23:59:59 later, as TimeSpan(24, 0, -1) is 24 hours less one
                                // second.
                                if (FirstValue is DateTime)
                                {
                                    DateTime d1 = (DateTime)FirstValue;
                                    DateTime d2 = d1.Add(new TimeSpan(24, 0, -1));

                                    valuePart += this.getOperatorString(this.CriteriaType, this.convertDate(FirstValue), this.convertDate(d2));
                                }
                            }
                            else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Today)
                            {
                                // Today matches take a text offset in days, read against the
                                // database server's date rather than the local clock.
                                if (this.FirstValue is string)
                                {
                                    string comp = (string)FirstValue;
                                    // The server date comes from the first project in
                                    // ProjectsToSearch; an empty list throws and the result
                                    // becomes null.
                                    DateTime td = ((MLProject)ownerSearch.ProjectsToSearch[0]).Database.GetServerDateTime();
                                    
                                    // ">n" and ">=n" both produce a strict "greater than" midnight
                                    // n days from the server date, e.g. ">=3" gives > ticks of
                                    // midnight three days ahead.
                                    if (comp.StartsWith(">"))
                                    {
                                        int addDays = 0;
                                        if (comp.StartsWith(">="))
                                            addDays = Convert.ToInt32(comp.Remove(0, 2));
                                        else
                                            addDays = Convert.ToInt32(comp.Remove(0, 1));

                                        // .Date drops the server time of day so the bound falls on
                                        // midnight; the "<" branch below builds the "less than"
                                        // bound the same way.
                                        DateTime newDate = td.AddDays(addDays).Date;

                                        string d2 = convertDate(newDate);

                                        valuePart += getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Greater, d2, "");
                                    }
                                    else if (comp.StartsWith("<"))
                                    {
                                        int addDays = 0;
                                        if (comp.StartsWith("<="))
                                            addDays = Convert.ToInt32(comp.Remove(0, 2));
                                        else
                                            addDays = Convert.ToInt32(comp.Remove(0, 1));

                                        DateTime newDate = td.AddDays(addDays).Date;

                                        string d2 = convertDate(newDate);

                                        valuePart += getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Less, d2, "");
                                    }
                                    else if (comp.Contains("|"))
                                    {
                                        // "a|b" names two day offsets, e.g. "-7|0" gives BETWEEN
                                        // midnight seven days back AND today's midnight; the swap
                                        // below makes "0|-7" equivalent. Fewer than two parts
                                        // throws and yields null.
                                        string[] tParts = comp.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                                        int add1 = Convert.ToInt32(tParts[0]);
                                        int add2 = Convert.ToInt32(tParts[1]);

                                        DateTime newDate1 = td.AddDays(add1).Date;
                                        DateTime newDate2 = td.AddDays(add2).Date;

                                        string d11 = convertDate(newDate1);
                                        string d12 = convertDate(newDate2);

                                        if (string.Compare(d11, d12, true) > 0)
                                        {
                                            string temp = d12;
                                            d12 = d11;
                                            d11 = temp;
                                        }

                                        valuePart += getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Between, d11, d12);
                                    }
                                    else
                                    {
                                        int addDays = 0;
                                        // A bare or "="-prefixed offset matches one whole day:
                                        // "=0" or "0" gives BETWEEN the server's midnight AND 128
                                        // ticks before the next midnight.
                                        if (comp.StartsWith("="))
                                            addDays = Convert.ToInt32(comp.Remove(0, 1));
                                        else
                                            addDays = Convert.ToInt32(comp);

                                        DateTime d1 = DateTime.Now;
                                        DateTime d2 = td.AddDays(addDays);
                                        
                                        d1 = d2.AddDays(1);

                                        // d1 is reassigned to the following day, so the upper
                                        // bound is the next midnight less 128 ticks.
                                        string d11 = d2.Date.Ticks.ToString();
                                        string d12 = (d1.Date.Ticks - 128).ToString();
                                        if (string.Compare(d11, d12, true) > 0)
                                        {
                                            string temp = d12;
                                            d12 = d11;
                                            d11 = temp;
                                        }

                                        valuePart += getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Between, d11, d12);
                                    }
                                }
                            }
                            else
                            {
                                // Greater, Less and any other match types use convertDate on
                                // FirstValue; types without their own operator in
                                // getOperatorString end up as "=".
                                valuePart += this.getOperatorString(this.CriteriaType, this.convertDate(FirstValue), null);
                            }
                        }
                        break;
                    // Times are compared as tick counts from convertTimeCode; match types without
                    // a branch here leave only the column name.
                    case Elnenor.Library.Enums.CasFieldType.Time:
                        valuePart = "M.Value_Number ";
                        if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Between)
                        {
                            valuePart += "BETWEEN ";
                            valuePart += this.convertTimeCode(FirstValue).ToString();
                            valuePart += " AND ";
                            valuePart += this.convertTimeCode(SecondValue).ToString();
                        }
                        else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Exact)
                        {
                            long timeCodeTicks = this.convertTimeCode(FirstValue);
                            valuePart += "BETWEEN " + timeCodeTicks.ToString() + " AND ";
                            // Exact widens to one second less one millisecond: 10,000,000 minus
                            // 10,000 ticks, e.g. "01:30:00" gives BETWEEN 54000000000 AND
                            // 54009990000.
                            valuePart += (timeCodeTicks + 10000000 - 10000).ToString();
                        }
                        else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Greater)
                        {
                            valuePart += "> " + this.convertTimeCode(FirstValue).ToString();
                        }
                        else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Less)
                        {
                            valuePart += "< " + this.convertTimeCode(FirstValue).ToString();
                        }
                        else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Not)
                        {
                            valuePart += "!= " + this.convertTimeCode(FirstValue).ToString();
                        }
                        else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.EmptyOrNull)
                        {
                            valuePart += "is null";
                        }

                        break;
                }

                // APPLY COMMON SEGMENTS
                string s = valuePart;
                // Chaining only happens when both this part and the previous criterion's stored
                // part are non-empty.
                if (criterToBeAppended != null && !string.IsNullOrEmpty(valuePart) && !string.IsNullOrEmpty(criterToBeAppended.ValuePartString))
                {
                    // Example under OR: previous part "M.Value_Number = 1" and this
                    // "M.Value_Number = 2" become "(M.Value_Number = 1 OR M.Value_Number = 2 )",
                    // written back to the previous criterion.
                    valuePart = "(" + criterToBeAppended.ValuePartString + " " + ownerSearch.SearchLogic.ToString() + " " +
                                valuePart + " )";
                    // The returned text keeps this criterion's own part and appends the combined
                    // group, e.g. "M.Value_Number = 2 OR ((M.Value_Number = 1 OR M.Value_Number =
                    // 2 ))".
                    s += " " + ownerSearch.SearchLogic.ToString() + " (" + valuePart + ")";
                    criterToBeAppended.ValuePartString = valuePart;
                }

                // Stored even without chaining so a following criterion can chain off it; a type
                // with no case in the switch stores null.
                ValuePartString = valuePart;
                str.Append(s);

				return str.ToString();
			}
			catch 
			{
				// Any exception, such as a failed conversion or parse, gives null; appendOr skips
				// it, and the empty-value path falls back to an "is null" test.
				return null;
			}
		}

        /// <summary>
        /// Same steps as the SQL Server builder, with double-quoted PostgreSQL identifiers and
        /// PostgreSQL full-text syntax.
        /// </summary>
        private string getRightSideStringForPostgreSQL(Elnenor.Library.Enums.CasFieldType fieldType, CasSearch ownerSearch, int languageIndex, CasCriteria criterToBeAppended)
        {
            try
            {
                System.Text.StringBuilder str = new System.Text.StringBuilder();

                string firstValue = FirstValue.ToString();
                string secondValue = null;
                if (SecondValue != null)
                    secondValue = SecondValue.ToString();

                CasField fld = OneOfFields;
                string valuePart = null;

                if (ownerSearch.Options.SearchFullTextEngine &&
                    (fieldType == Elnenor.Library.Enums.CasFieldType.String ||
                     fieldType == Elnenor.Library.Enums.CasFieldType.RTF ||
                     fieldType == Elnenor.Library.Enums.CasFieldType.Text))
                {
                    // Chained full-text parts are joined with tsquery operators rather than the
                    // logic's name: "|" for OR and "&" for AND or any other logic.
                    valuePart = ownerSearch.BuildFullTextQueryForPostgreSql(firstValue);

                    if (criterToBeAppended != null)
                    {
                        if (!string.IsNullOrEmpty(criterToBeAppended.ValuePartString))
                        {
                            string concatOperator = string.Empty;

                            switch (ownerSearch.SearchLogic)
                            {
                                case Elnenor.Library.Enums.CasSearchLogic.OR:
                                    concatOperator = "|";
                                    break;

                                case Elnenor.Library.Enums.CasSearchLogic.AND:
                                default:
                                    concatOperator = "&";
                                    break;
                            }

                            // Unlike the SQL Server form, the parts are joined without
                            // parentheses, e.g. "a" and "b" under OR give "a | b ".
                            valuePart = criterToBeAppended.ValuePartString + " " + concatOperator + " " + valuePart + " ";
                        }

                        criterToBeAppended.ValuePartString = valuePart;
                    }

                    ValuePartString = valuePart;


                    string fullTextQuery;
                    // With the thesaurus option the CONTAINS form is emitted; otherwise the part
                    // is matched against fulltext_index using to_tsquery with the 'simple'
                    // configuration.
                    if (ownerSearch.Options.SearchFullTextThesaurus)
                        fullTextQuery = "CONTAINS(\"M\".\"Value_String\",'" + valuePart + "') ";
                    else
                        fullTextQuery = "\"M\".fulltext_index @@ to_tsquery('simple', '" + valuePart + "')";

                    // EmptyOrNull replaces the full-text clause, after ValuePartString has already
                    // been stored.
                    if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.EmptyOrNull)
                        fullTextQuery = "\"M\".\"Value_String\" = '' OR \"M\".\"Value_String\" is null";

                    str.Append(fullTextQuery);
                    return str.ToString();
                }

                // Same ID 2004 scaling and Exact-to-Between rewrite as the SQL Server builder,
                // also stored on the criterion.
                if (fld.ID == 2004)
                {
                    long addTicks = Convert.ToInt64(FirstValue) * CasStatics.DAYTICKS;
                    firstValue = addTicks.ToString();

                    if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Exact)
                    {
                        this.CriteriaType = Elnenor.Library.Enums.CasCriteriaType.Between;
                        SecondValue = Convert.ToInt64(FirstValue) + 1;
                        secondValue = (addTicks + CasStatics.DAYTICKS) + "";
                    }
                    else if (SecondValue != null)
                        secondValue = Convert.ToInt64(SecondValue) * CasStatics.DAYTICKS + "";
                }

                switch (fieldType)
                {
                    case Elnenor.Library.Enums.CasFieldType.Boolean:
                        if (FirstValue is string)
                        {
                            if (string.IsNullOrEmpty(FirstValue.ToString()))
                                FirstValue = false;

                            FirstValue = Convert.ToBoolean(FirstValue);
                        }

                        // true is matched as 1 and false as 0 on the quoted "Value_Number" column.
                        valuePart = "\"Value_Number\" = " + Convert.ToInt32(FirstValue).ToString();

                        break;
                    case Elnenor.Library.Enums.CasFieldType.Number:
                    case Elnenor.Library.Enums.CasFieldType.ImageList:
                    case Elnenor.Library.Enums.CasFieldType.Decimal:
                    case Elnenor.Library.Enums.CasFieldType.AutoNumber:
                        firstValue = firstValue.Replace(",", ".");

                        if (secondValue != null)
                        {
                            secondValue = secondValue.Replace(",", ".");
                        }

                        if (!isNumericLiteral(firstValue) || (secondValue != null && !isNumericLiteral(secondValue)))
                            return null;

                        string operatorPart = getOperatorString(this.CriteriaType, firstValue, secondValue);
                        if (string.IsNullOrEmpty(operatorPart))
                            return null;

                        // For example Between with 1 and 5 gives "M"."Value_Number" BETWEEN 1 AND
                        // 5 with quoted identifiers.
                        valuePart = "\"M\".\"Value_Number\" " + operatorPart;

                        break;

                    case Elnenor.Library.Enums.CasFieldType.String:
                    case Elnenor.Library.Enums.CasFieldType.Text:
                    case Elnenor.Library.Enums.CasFieldType.RTF:
                        // Single quotes are doubled before the PostgreSQL text builder embeds the
                        // value.
                        firstValue = firstValue.Replace("'", "''");
                        valuePart = ownerSearch.BuildQueryCriteriaTextForPostgreSql(firstValue, "\"M\".\"Value_String\"", this.CriteriaType);
                        break;
                    case Elnenor.Library.Enums.CasFieldType.Date:
                        // Date, Today and Time logic match the SQL Server builder, including the
                        // 128-tick upper bounds and the one-second Exact time window; only the
                        // column text differs.
                        valuePart = "\"M\".\"Value_Number\" ";
                        if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Between)
                        {
                            string d11 = this.convertDate(FirstValue);
                            string d12 = this.convertDate(SecondValue);

                            if (string.Compare(d11, d12, true) > 0)
                            {
                                string temp = d12;
                                d12 = d11;
                                d11 = temp;
                            }

                            valuePart += this.getOperatorString(CriteriaType, d11, d12);
                        }
                        else
                        {
                            if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Exact)
                            {
                                if (FirstValue is DateTime)
                                {
                                    DateTime dg = Convert.ToDateTime(FirstValue);

                                    if (dg.TimeOfDay.TotalSeconds > 0)
                                    {
                                        dg = dg.Subtract(new TimeSpan(dg.TimeOfDay.Milliseconds));
                                        DateTime dh = dg.Add(new TimeSpan(0, 1, 0));

                                        long dd1 = dg.Ticks;
                                        long dd2 = dh.Ticks - 128;

                                        valuePart += this.getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Between, dd1.ToString(), dd2.ToString());
                                    }
                                    else
                                    {
                                        dg = dg.Date;
                                        DateTime dh = dg.AddDays(1);

                                        long dd1 = dg.Ticks;
                                        long dd2 = dh.Date.Ticks - 128;

                                        valuePart += this.getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Between, dd1.ToString(), dd2.ToString());
                                    }

                                }
                                else
                                {
                                    valuePart += this.getOperatorString(this.CriteriaType, this.convertDate(FirstValue), null);
                                }
                            }
                            else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Not)
                            {
                                if (FirstValue is DateTime)
                                {
                                    DateTime d1 = (DateTime)FirstValue;
                                    DateTime d2 = d1.Add(new TimeSpan(24, 0, -1));

                                    valuePart += this.getOperatorString(this.CriteriaType, this.convertDate(FirstValue), this.convertDate(d2));
                                }
                            }
                            else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Today)
                            {
                                if (this.FirstValue is string)
                                {
                                    string comp = (string)FirstValue;
                                    DateTime td = ((MLProject)ownerSearch.ProjectsToSearch[0]).Database.GetServerDateTime();

                                    if (comp.StartsWith(">"))
                                    {
                                        int addDays = 0;
                                        if (comp.StartsWith(">="))
                                            addDays = Convert.ToInt32(comp.Remove(0, 2));
                                        else
                                            addDays = Convert.ToInt32(comp.Remove(0, 1));

                                        DateTime newDate = td.AddDays(addDays).Date;

                                        string d2 = convertDate(newDate);

                                        valuePart += getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Greater, d2, "");
                                    }
                                    else if (comp.StartsWith("<"))
                                    {
                                        int addDays = 0;
                                        if (comp.StartsWith("<="))
                                            addDays = Convert.ToInt32(comp.Remove(0, 2));
                                        else
                                            addDays = Convert.ToInt32(comp.Remove(0, 1));

                                        DateTime newDate = td.AddDays(addDays).Date;

                                        string d2 = convertDate(newDate);

                                        valuePart += getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Less, d2, "");
                                    }
                                    else if (comp.Contains("|"))
                                    {
                                        string[] tParts = comp.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                                        int add1 = Convert.ToInt32(tParts[0]);
                                        int add2 = Convert.ToInt32(tParts[1]);

                                        DateTime newDate1 = td.AddDays(add1).Date;
                                        DateTime newDate2 = td.AddDays(add2).Date;

                                        string d11 = convertDate(newDate1);
                                        string d12 = convertDate(newDate2);

                                        if (string.Compare(d11, d12, true) > 0)
                                        {
                                            string temp = d12;
                                            d12 = d11;
                                            d11 = temp;
                                        }

                                        valuePart += getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Between, d11, d12);
                                    }
                                    else
                                    {
                                        int addDays = 0;
                                        if (comp.StartsWith("="))
                                            addDays = Convert.ToInt32(comp.Remove(0, 1));
                                        else
                                            addDays = Convert.ToInt32(comp);

                                        DateTime d1 = DateTime.Now;
                                        DateTime d2 = td.AddDays(addDays);

                                        d1 = d2.AddDays(1);

                                        string d11 = d2.Date.Ticks.ToString();
                                        string d12 = (d1.Date.Ticks - 128).ToString();
                                        if (string.Compare(d11, d12, true) > 0)
                                        {
                                            string temp = d12;
                                            d12 = d11;
                                            d11 = temp;
                                        }

                                        valuePart += getOperatorString(Elnenor.Library.Enums.CasCriteriaType.Between, d11, d12);
                                    }
                                }
                            }
                            else
                            {
                                valuePart += this.getOperatorString(this.CriteriaType, this.convertDate(FirstValue), null);
                            }
                        }
                        break;
                    case Elnenor.Library.Enums.CasFieldType.Time:
                        valuePart = "\"M\".\"Value_Number\" ";
                        if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Between)
                        {
                            valuePart += "BETWEEN ";
                            valuePart += this.convertTimeCode(FirstValue).ToString();
                            valuePart += " AND ";
                            valuePart += this.convertTimeCode(SecondValue).ToString();
                        }
                        else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Exact)
                        {
                            long timeCodeTicks = this.convertTimeCode(FirstValue);
                            valuePart += "BETWEEN " + timeCodeTicks.ToString() + " AND ";
                            valuePart += (timeCodeTicks + 10000000 - 10000).ToString();
                        }
                        else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Greater)
                        {
                            valuePart += "> " + this.convertTimeCode(FirstValue).ToString();
                        }
                        else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Less)
                        {
                            valuePart += "< " + this.convertTimeCode(FirstValue).ToString();
                        }
                        else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.Not)
                        {
                            valuePart += "!= " + this.convertTimeCode(FirstValue).ToString();
                        }
                        else if (this.CriteriaType == Elnenor.Library.Enums.CasCriteriaType.EmptyOrNull)
                        {
                            valuePart += "is null";
                        }

                        break;
                }

                // APPLY COMMON SEGMENTS
                string s = valuePart;
                // Chaining of the finished part uses the search logic's enum name here, as in the
                // SQL Server builder, not the tsquery operators.
                if (criterToBeAppended != null && !string.IsNullOrEmpty(valuePart) && !string.IsNullOrEmpty(criterToBeAppended.ValuePartString) )
                {
                    valuePart = "(" + criterToBeAppended.ValuePartString + " " + ownerSearch.SearchLogic.ToString() + " " +
                                valuePart + " )";
                    s += " " + ownerSearch.SearchLogic.ToString() + " (" + valuePart + ")";
                    criterToBeAppended.ValuePartString = valuePart;
                }

                ValuePartString = valuePart;
                str.Append(s);

                return str.ToString();
            }
            catch
            {
                // Any exception yields null, as in the SQL Server builder.
                return null;
            }
        }

        /// <summary>
        /// The last value part built for this criterion, possibly already combined with earlier
        /// criteria; the next criterion reads it through its criterToBeAppended argument to chain.
        /// </summary>
        public string ValuePartString { get; set; }

        /// <summary>
        /// Joins two condition texts with OR while ignoring empty or null parts: ("", "x") gives
        /// "x", ("a", null) gives "a", ("a", "b") gives "a OR b".
        /// </summary>
        private static string appendOr(string left, string part)
        {
            if (String.IsNullOrEmpty(part))
                return left;
            if (String.IsNullOrEmpty(left))
                return part;
            return left + " OR " + part;
        }

        /// <summary>
        /// Pins the metadata row to the field and subfield, e.g. Field 12 and SubField 40 give "
        /// M.FieldID = 12 AND  M.SubFieldID = 40 "; with neither set it returns "".
        /// </summary>
        private string getLeftSideStringForSQL()
        {
            string left = "";
            if (SubField != null)
                left = " M.SubFieldID = " + SubField.ID + " ";
            if (Field != null)
            {
                if (String.IsNullOrEmpty(left))
                    left = " M.FieldID = " + Field.ID + " ";
                else
                    left = " M.FieldID = " + Field.ID + " AND " + left;
            }
            return left;
        }

        /// <summary>
        /// Same as the SQL Server form, with quoted column names.
        /// </summary>
        private string getLeftSideStringForPostgreSQL()
        {
            string left = "";
            if (SubField != null)
                left = " \"M\".\"SubFieldID\" = " + SubField.ID + " ";
            if (Field != null)
            {
                if (String.IsNullOrEmpty(left))
                    left = " \"M\".\"FieldID\" = " + Field.ID + " ";
                else
                    left = " \"M\".\"FieldID\" = " + Field.ID + " AND " + left;
            }
            return left;
        }

        /// <summary>
        /// Chooses the value comparison from OneOfFields.Type; needs Field or SubField to be set.
        /// </summary>
        private string getRightSideStringForSQL(CasSearch ownerSearch, int languageIndex, CasCriteria criterToBeAppended)
        {
            string right;
            // A List field is matched against several type interpretations of the same value,
            // joined with OR.
            if (OneOfFields.Type == Elnenor.Library.Enums.CasFieldType.List)
            {
                // Image has no case in the type switch, so this normally yields an empty string
                // and resets ValuePartString to null.
                right = getRightSideStringForSQL(Elnenor.Library.Enums.CasFieldType.Image, ownerSearch, languageIndex, criterToBeAppended);
				right = appendOr(right, getRightSideStringForSQL(Elnenor.Library.Enums.CasFieldType.ImageList, ownerSearch, languageIndex, criterToBeAppended));
				// The Number interpretation is only tried when CasRegEx.IsDecimal accepts the
				// value text.
				if (CasRegEx.IsDecimal(FirstValue.ToString()))
				{
					string s = getRightSideStringForSQL(Elnenor.Library.Enums.CasFieldType.Number, ownerSearch, languageIndex, criterToBeAppended);
					if (!String.IsNullOrEmpty(s))
						right = appendOr(right, s);
				}
				// Each sub-call that builds a part folds it into
				// criterToBeAppended.ValuePartString, so the previous criterion's stored part
				// accumulates the interpretations in this order, ending with String.
				string rss = getRightSideStringForSQL(Elnenor.Library.Enums.CasFieldType.String, ownerSearch, languageIndex, criterToBeAppended);
				if (!String.IsNullOrEmpty(rss))
					right = appendOr(right, rss);
                // When every interpretation is empty the result is "()".
                right = "(" + right + ")";
            }
			else
				right = getRightSideStringForSQL(OneOfFields.Type, ownerSearch, languageIndex, criterToBeAppended);
            return right;
        }

        /// <summary>
        /// PostgreSQL counterpart of the List dispatch, with the same call order and chaining side
        /// effects.
        /// </summary>
        private string getRightSideStringForPostgreSQL(CasSearch ownerSearch, int languageIndex, CasCriteria criterToBeAppended)
        {
            string right;
            if (OneOfFields.Type == Elnenor.Library.Enums.CasFieldType.List)
            {
                right = getRightSideStringForPostgreSQL(Elnenor.Library.Enums.CasFieldType.Image, ownerSearch, languageIndex, criterToBeAppended);
                right = appendOr(right, getRightSideStringForPostgreSQL(Elnenor.Library.Enums.CasFieldType.ImageList, ownerSearch, languageIndex, criterToBeAppended));
                if (CasRegEx.IsDecimal(FirstValue.ToString()))
                {
                    string s = getRightSideStringForPostgreSQL(Elnenor.Library.Enums.CasFieldType.Number, ownerSearch, languageIndex, criterToBeAppended);
                    if (!String.IsNullOrEmpty(s))
                        right = appendOr(right, s);
                }
                string rss = getRightSideStringForPostgreSQL(Elnenor.Library.Enums.CasFieldType.String, ownerSearch, languageIndex, criterToBeAppended);
                if (!String.IsNullOrEmpty(rss))
                    right = appendOr(right, rss);
                right = "(" + right + ")";
            }
            else
                right = getRightSideStringForPostgreSQL(OneOfFields.Type, ownerSearch, languageIndex, criterToBeAppended);
            return right;
        }


        /// <summary>
        /// Entry point for one criterion's SQL Server condition. Returns "" for fields 2008 and
        /// 2019, an existence subquery pair when the value is blank, and otherwise "left AND
        /// right", passing critariToBeAppended on for chaining.
        /// </summary>
        public string GetCriteriaTextForSQL(CasSearch ownerSearch, int languageIndex, CasCriteria critariToBeAppended)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();

            if(Field != null && (Field.ID == 2008 || Field.ID == 2019))
                return "";

            string left = getLeftSideStringForSQL();
            // A null value or one that is only whitespace counts as "search for missing or empty
            // metadata".
            if (FirstValue == null || FirstValue.ToString().Trim() == "")
            {
                // These flags stay set on the owning search after this call returns.
                ownerSearch.ShowMatchCount = false;
                ownerSearch.Options.SearchNullMetadata = true;
                // The helper criterion copies only Field, not SubField, so its right side is typed
                // by the Field and this criterion's own values and type stay untouched.
                CasCriteria cri = new CasCriteria(this.Field) { FirstValue = "", CriteriaType = Elnenor.Library.Enums.CasCriteriaType.EmptyOrNull };
                string right = cri.getRightSideStringForSQL(ownerSearch, languageIndex, null);
                // A null or empty right side, as when the empty text fails number parsing or a
                // conversion throws, falls back to a plain null test.
                if (String.IsNullOrEmpty(right))
                    right = "M.Value_Number is null";
                // With languageIndex 1 and left " M.FieldID = 12 ", this matches objects having no
                // METADATA_1 row for field 12, or having one whose value passes the empty-or-null
                // test.
                str.AppendFormat(" M.ObjectID NOT IN ( SELECT DISTINCT(M.ObjectID) FROM METADATA_{0} M WHERE {1})", languageIndex, left).Append(" OR ").AppendFormat(" M.ObjectID IN ( SELECT DISTINCT(M.ObjectID) FROM METADATA_{0} M WHERE {1} AND ({2}))", languageIndex, left, right);
                return str.ToString();
            }
            else
            {
                str.Append(left);
                str.Append(" AND ");
                // When the right side is null, the text ends after " AND ".
                str.Append(getRightSideStringForSQL(ownerSearch, languageIndex, critariToBeAppended));
            }
            return str.ToString();
        }

        /// <summary>
        /// PostgreSQL counterpart of GetCriteriaTextForSQL, with the same skips, side effects on
        /// ownerSearch and chaining.
        /// </summary>
        public string GetCriteriaTextForPostgreSQL(CasSearch ownerSearch, int languageIndex, CasCriteria critariToBeAppended)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();

            if (Field != null && (Field.ID == 2008 || Field.ID == 2019))
                return "";

            string left = getLeftSideStringForPostgreSQL();
            if (FirstValue == null || FirstValue.ToString().Trim() == "")
            {
                ownerSearch.ShowMatchCount = false;
                ownerSearch.Options.SearchNullMetadata = true;
                // Same helper as in the SQL Server path: Field only, empty value, EmptyOrNull.
                CasCriteria cri = new CasCriteria(this.Field) { FirstValue = "", CriteriaType = Elnenor.Library.Enums.CasCriteriaType.EmptyOrNull };
                string right = cri.getRightSideStringForPostgreSQL(ownerSearch, languageIndex, null);
                if (String.IsNullOrEmpty(right))
                    right = "\"M\".\"Value_Number\" is null";
                // The table name is quoted too, e.g. languageIndex 1 gives "METADATA_1" with alias
                // "M".
                str.AppendFormat(" \"M\".\"ObjectID\" NOT IN ( SELECT DISTINCT(\"M\".\"ObjectID\") FROM \"METADATA_{0}\" \"M\" WHERE {1})", languageIndex, left).Append(" OR ").AppendFormat(" \"M\".\"ObjectID\" IN ( SELECT DISTINCT(\"M\".\"ObjectID\") FROM \"METADATA_{0}\" \"M\" WHERE {1} AND ({2}))", languageIndex, left, right);
                return str.ToString();
            }
            else
            {
                str.Append(left);
                str.Append(" AND ");
                str.Append(getRightSideStringForPostgreSQL(ownerSearch, languageIndex, critariToBeAppended));
            }
            return str.ToString();
        }

        /// <summary>
        /// Shallow copy: value-type members such as CriteriaType are copied, but Field, SubField
        /// and boxed operand values are shared with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
