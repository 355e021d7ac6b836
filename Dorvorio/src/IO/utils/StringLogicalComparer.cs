namespace Dorvorio.IO.utils
{
    // this helps compare strings and sort them in alphabetical order when strings have numbers
    public class StringLogicalComparer
    {
        /// <summary>
        /// Compare two strings in a logical manner (like Windows Explorer)
        /// </summary>
        /// <param name="s1">String 1</param>
        /// <param name="s2">String 2</param>
        /// <returns>Less than zero, s1 is less than s2</returns>
        /// <returns>Zero, s1 and s2 are equal</returns>
        /// <returns>Greater than zero, s1 is greater than s2</returns>
        public static int Compare(string s1, string s2) {

            //get rid of special cases

            if ((s1 == null) && (s2 == null)) { return 0; }
            else if (s1 == null) { return -1; }
            else if (s2 == null) { return 1; }

            // Empty strings sort before non-empty ones, and nulls sort before everything.
            if (s1.Equals(string.Empty) && s2.Equals(string.Empty)) { return 0; }
            else if (s1.Equals(string.Empty)) { return -1; }
            else if (s2.Equals(string.Empty)) { return 1; }

            // special case: one of the 2 strings is empty
            // special case: the first characters are not letter or digit -- they are equivalent
            bool s1Contains = char.IsLetterOrDigit(s1, 0);
            // A string starting with a letter or digit sorts after one starting with punctuation
            // or a symbol.
            bool s2Contains = char.IsLetterOrDigit(s2, 0);

            //1. empty 
            //2. a
            //3. A
            //4. #sdfsdf
            //5. !szrgsdfg

            if (s1Contains && !s2Contains) { return 1; }
            else if (!s1Contains && s2Contains) { return -1; }

            //worst case is O(n)
            //scan the strings one char at a time and perform appropriate comparison
            int i1 = 0;
            int i2 = 0;
            int result = 0;
            while (true) {
                //0. IsDigit | IsDigit
                //1. IsDigit | !IsDigit
                //2. !IsDigit | IsDigit
                //3. !IsDigit | !IsDigit

                bool c1Digit = char.IsDigit(s1, i1);
                // Both indices advance together except inside digit runs, where CompareNum moves
                // each index to the last digit of its own run.
                bool c2Digit = char.IsDigit(s2, i2);

                if (!c1Digit && !c2Digit) {
                    //this works because we restrict the 2 strings to be letters or numbers

                    bool letter1 = char.IsLetter(s1, i1);
                    bool letter2 = char.IsLetter(s2, i2);

                    if ((letter1 && letter2) || (!letter1 && !letter2)) {
                        if (letter1 && letter2) {
                            // Letters compare case-insensitively. Non-letters compare by char
                            // code.
                            result = char.ToLower(s1[i1]).CompareTo(char.ToLower(s2[i2]));
                        }
                        else {
                            result = s1[i1].CompareTo(s2[i2]);
                        }

                        if (result != 0) {
                            return result;
                        }
                    }
                    else if (letter1 && !letter2) {
                        // A letter sorts after a non-letter at the same position.
                        return 1;
                    }
                    else if (!letter1 && letter2) {
                        return -1;
                    }
                }
                else if (c1Digit && c2Digit) {
                    // Digit runs are compared as numbers, so "a9" sorts before "a10".
                    result = CompareNum(s1, ref i1, s2, ref i2);

                    if (result != 0) {
                        return result;
                    }
                }
                else if (c1Digit) {
                    // A digit sorts before a non-digit at the same position.
                    return -1;
                }
                else if (c2Digit) {
                    return 1;
                }

                i1++;
                i2++;

                //now, make sure we didn't run off the end of the string -- that would be bad

                if ((i1 >= s1.Length) && (i2 >= s2.Length)) {
                    //completely equal
                    return 0;
                }
                else if (i1 >= s1.Length) {
                    //shorter string that comes first
                    return -1;
                }
                else if (i2 >= s2.Length) {
                    //shorter string that comes first
                    return 1;
                }
            }
        }


        /// <summary>
        /// Note: this function only works for integers, and scans in the string until it finds something
        /// that is not a number
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="i1"></param>
        /// <param name="s2"></param>
        /// <param name="i2"></param>
        /// <returns></returns>

        private static int CompareNum(string s1, ref int i1, string s2, ref int i2) {

            // For example, with "007" and "7": the significant lengths are 1 and 1 and the digits
            // are equal, so the full lengths 3 and 1 decide, and "007" comes first.
            int nzStart1 = i1;
            int nzStart2 = i2;
            int end1 = i1;
            int end2 = i2;

            ScanNumEnd(s1, i1, ref end1, ref nzStart1);
            ScanNumEnd(s2, i2, ref end2, ref nzStart2);
            int start1 = i1;
            // Left at the run's last digit because the caller increments the index afterwards.
            i1 = end1 - 1;
            int start2 = i2;
            i2 = end2 - 1;

            //Length without leading zeros

            int len1 = end1 - nzStart1;
            int len2 = end2 - nzStart2;

            //if we have differnt lenghts, then one of the values is bigger than the other, and we don't even need to compare
            //this will even work for comparing 0-199 to 000-999

            if (len1 < len2) {
                return -1;
            }
            else if (len1 > len2) {
                return 1;
            }

            int j1 = nzStart1;
            int j2 = nzStart2;

            // The lengths are equal here, so j2 stays inside its run.
            while (j1 <= i1) {
                int result = s1[j1].CompareTo(s2[j2]);

                if (result != 0) {
                    return result;
                }

                j1++;
                j2++;
            }

            int len1_wz = end1 - start1;
            int len2_wz = end2 - start2;

            if (len1_wz == len2_wz)
                return 0;
            else if (len1_wz > len2_wz)
                return -1; // string with more leading zeros comes first
            else
                return 1;  // string with more leading zeros comes first

        }
        /// <summary>
        /// Scans to find the end of the number in the text.
        /// </summary>
        /// <param name="s">String to scan</param>
        /// <param name="start">Index where the scan should begin</param>
        /// <param name="end">Index just past the last digit following start index</param>
        /// <param name="nzStart">Index of the first non-zero digit</param>
        static void ScanNumEnd(string s, int start, ref int end, ref int nzStart) {
            // Precondition: s[start] is a digit. Afterwards, end is one past the run and nzStart
            // is the first non-zero digit, or end if the run is all zeros.
            nzStart = start;
            end = start;
            bool countZeros = true;

            while (char.IsDigit(s, end)) {
                if (countZeros && s[end].Equals('0')) {
                    nzStart++;
                }
                else countZeros = false;
                end++;
                if (end >= s.Length) break;
            }
        }
    }
}
