using System;

namespace Core.Utils {
    public class FastSort{
        /// <summary>
        /// Despite the name, this always runs an insertion sort. aReverse flips the comparison sign
        /// to sort in descending order.
        /// </summary>
        public static void FastQuickSort(ref string[] list, bool aReverse) {
            InsertionSort(list, 0, list.Length - 1, aReverse);
        }
        
        internal static void InsertionSort(String[] list, int lo0, int hi0, bool aReverse) {
            int i,j;
            String target;
            int Multiplier = aReverse ? -1 : 1;
            for (i = lo0 + 1; i <= hi0; i++) {
                target = list[i];
                // The strict > 0 test keeps equal strings in their original order, so the sort is
                // stable.
                for (j = i; j > lo0 && String.Compare(list[j - 1],target) * Multiplier > 0 ; j--) {
                    list[j] = list[j - 1];
                }
                list[j] = target;
            }
        }
        public static void Swap(long[] array, int left, int right) {
            long tmp = array[left];
            array[left] = array[right];
            array[right] = tmp;
        }
        public static void Swap(float[] array, int left, int right) {
            float tmp = array[left];
            array[left] = array[right];
            array[right] = tmp;
        }

        public static void FastQuickSort(ref long[] list) {
            InsertionSort(list, 0, list.Length - 1);
        }

        public static void FastQuickSort(ref float[] list) {
            InsertionSort(list, 0, list.Length - 1);
        }

        /// <summary>
        /// This is a median-of-three quicksort. Ranges of 5 or fewer elements are left unsorted for
        /// a later insertion pass. The pivot is parked at r - 1, and list[l] and list[r] act as
        /// sentinels that stop both scans.
        /// </summary>
        internal static void fastQuickSort(long[] list, int l, int r) {
            // the smallest element which is properly sorted
            int M = 4;

            // doing an insertion sort might well make sense
            if ((r - l) > M) {
                /*
                        first find the median (between l, m and r for
                        speed)
                 */
                int i = (r + l) / 2;
                if (Tools.Compare(list[l], list[i]) > 0)
                    Swap(list, l, i); // Tri-Median Methode!

                if (Tools.Compare(list[l], list[r]) > 0)
                    Swap(list, l, r);

                if (Tools.Compare(list[i], list[r]) > 0)
                    Swap(list, i, r);

                //get the median on the right spot
                int j = r - 1;
                // Moves the median into position r - 1 so it can serve as the pivot value v.
                Swap(list, i, j);

                i = l;

                //now the loop
                long v = list[j];

                while (true)
                    {
                    /* this loop is interesting as it uses the assumption
                        that the median will stop the i and j,
                        otherwise they will run across the edge of the array */
                        for (++i; Tools.Compare(list[i], v) < 0; ++i) ;

                        for (--j; Tools.Compare(list[j], v) > 0; --j) ;

                        if (j < i) break;

                        Swap(list, i, j);
                    }

                // move the median back to its rightfull position
                Swap(list, i, r - 1);

                // use recursion
                fastQuickSort(list, l, j);
                fastQuickSort(list, i + 1, r);
            }
        }

        internal static void InsertionSort(long[] list, int lo0, int hi0) {
            int i;
            int j;
            long target;

            for (i = lo0 + 1; i <= hi0; i++) {
                target = list[i];
                for (j = i; j > lo0 && Tools.Compare(list[j - 1], target) > 0 ; j--) {
                    list[j] = list[j - 1];
                }
                list[j] = target;
            }
        }

        /// <summary>
        /// Same scheme as the long overload: ranges of 5 or fewer elements are left for insertion
        /// sort.
        /// </summary>
        internal static void fastQuickSort(float[] list, int l, int r) {
            // the smallest element which is properly sorted
            int M = 4;

            // doing an insertion sort might well make sense
            if ((r - l) > M) {
                /*
                        first find the median (between l, m and r for
                        speed)
                 */
                int i = (r + l) / 2;
                if (Tools.Compare(list[l], list[i]) > 0)
                    Swap(list, l, i); // Tri-Median Methode!

                if (Tools.Compare(list[l], list[r])  > 0)
                    Swap(list, l, r);

                if (Tools.Compare(list[i], list[r]) > 0)
                    Swap(list, i, r);

                //get the median on the right spot
                int j = r - 1;
                Swap(list, i, j);

                i = l;

                //now the loop
                float v = list[j];

                while (true)
                {
                    /* this loop is interesting as it uses the assumption
                        that the median will stop the i and j,
                        otherwise they will run across the edge of the array */
                    do ; while (Tools.Compare(list[++i], v) < 0);

                    do ; while (Tools.Compare(list[--j], v) > 0);

                    if (j < i) break;

                    Swap(list, i, j);
                }

                // move the median back to its rightfull position
                Swap(list, i, r - 1);

                fastQuickSort(list, l, j);
                fastQuickSort(list, i + 1, r);
            }
        }

        internal static void InsertionSort(float[] list, int lo0, int hi0) {
            int i;
            int j;
            float target;

            for (i = lo0 + 1; i <= hi0; i++) {
                target = list[i];
                for (j = i; j > lo0 && Tools.Compare(list[j - 1] , target) > 0; j--) {
                    list[j] = list[j - 1];
                }
                list[j] = target;
            }
        }

    }
}
