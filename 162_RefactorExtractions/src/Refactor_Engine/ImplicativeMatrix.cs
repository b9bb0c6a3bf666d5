/*
 * Builds a coverage table between implicants and canonical-form terms, then picks a small set of
 * implicants intended to cover all the terms. The constructor fills a boolean matrix with one row
 * per implicant and one column per canonical term; a cell is true where the implicant's Matches
 * accepts that term. FindMinimalFormImlicanrs first takes every implicant that is the sole cover
 * of some column. It then adds greedy picks for any columns still uncovered and returns the chosen
 * implicants sorted with BitGroupComparer.
 */
using System;
using System.Collections;

namespace Refactor_Engine
{
    public class ImplicativeMatrix
    {
        private BitGroupCollection _CanonicalForm;
        private BitGroupCollection _Implicanrs;
        /// <summary>
        /// Indexed as [implicant index, canonical term index]. It is filled once, in the
        /// constructor.
        /// </summary>
        private bool[,] _Matrix;

        /// <summary>
        /// Both collections are required; a null one throws ArgumentNullException before the matrix
        /// is filled.
        /// </summary>
        public ImplicativeMatrix(BitGroupCollection implicanrs, BitGroupCollection canonicalForm)
        {
            if (implicanrs == null)
            {
                throw new ArgumentNullException(paramName: "implicanrs");
            }
            if (canonicalForm == null)
            {
                throw new ArgumentNullException(paramName: "canonicalForm");
            }
            _Implicanrs = implicanrs;
            _CanonicalForm = canonicalForm;
            FillImplicativeMatrix();
        }

        private void FillImplicativeMatrix()
        {
            _Matrix = new bool[_Implicanrs.Count, _CanonicalForm.Count];
            for (int i = 0; i < _Implicanrs.Count; i++)
            {
                BitGroup implicanr = _Implicanrs[i];
                for (int j = 0; j < _CanonicalForm.Count; j++)
                {
                    BitGroup row = _CanonicalForm[j];
                    if (implicanr.Matches(row))
                    {
                        _Matrix[i, j] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the only row that covers the column. If no row or two or more rows cover it, the
        /// result is -1; for example, a column covered by rows 1 and 3 gives -1.
        /// </summary>
        private int GetRowIndexWithOnlyOneTruthCell(int column)
        {
            int index = -1;
            int count = 0;
            for (int i = 0; i < _Implicanrs.Count; i++)
            {
                if (!_Matrix[i, column])
                {
                    continue;
                }
                count++;
                index = i;
            }
            if (count != 1)
            {
                return -1;
            }
            return index;
        }

        private bool IndexInside(ArrayList array, int index)
        {
            for (int i = 0; i < array.Count; i++)
            {
                if ((int)array[i] == index)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ignores a negative index, such as the -1 from the lookups above, and ignores indices
        /// already present, so the result never holds duplicates.
        /// </summary>
        private void AddToResultIfNeeded(ArrayList result, int index)
        {
            if (result == null || index < 0)
            {
                return;
            }
            if (!IndexInside(result, index))
            {
                result.Add(index);
            }
        }

        /// <summary>
        /// A column is covered when at least one of the chosen rows has a true cell in it.
        /// </summary>
        private bool IsColumnCovered(ArrayList rows, int column)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                if (_Matrix[(int)rows[i], column])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Among the rows covering the column, picks the one that covers the most columns not yet
        /// covered by rows. Only a strictly greater count replaces the current best, so ties go to
        /// the lowest row index. Because bestCount starts at -1, the first covering row is taken
        /// even when its count is 0. It returns -1 if no row covers the column.
        /// </summary>
        private int GetBestCoveringRow(ArrayList rows, int column)
        {
            int best = -1;
            int bestCount = -1;
            for (int i = 0; i < _Implicanrs.Count; i++)
            {
                if (!_Matrix[i, column])
                {
                    continue;
                }
                int count = 0;
                for (int j = 0; j < _CanonicalForm.Count; j++)
                {
                    if (_Matrix[i, j] && !IsColumnCovered(rows, j))
                    {
                        count++;
                    }
                }
                if (count > bestCount)
                {
                    best = i;
                    bestCount = count;
                }
            }
            return best;
        }

        /// <summary>
        /// Implicants that are the sole cover of at least one column are collected first. Each
        /// column still uncovered then gets the implicant covering the most uncovered columns.
        /// </summary>
        private ArrayList GetMinimalFormImlicanrsIndices()
        {
            ArrayList result = new ArrayList();
            if (_Implicanrs.Count == 0)
            {
                // Null here makes FindMinimalFormImlicanrs return an empty collection.
                return null;
            }
            if (_CanonicalForm.Count == 0)
            {
                return null;
            }
            for (int i = 0; i < _CanonicalForm.Count; i++)
            {
                // We want canonical form's To be only be covered by one implicant.
                int index = GetRowIndexWithOnlyOneTruthCell(i);
                AddToResultIfNeeded(result, index);
            }
            for (int i = 0; i < _CanonicalForm.Count; i++)
            {
                // Coverage is re-checked for each column because earlier greedy picks in this loop
                // may already cover it.
                if (!IsColumnCovered(result, i))
                {
                    AddToResultIfNeeded(result, GetBestCoveringRow(result, i));
                }
            }
            return result;
        }

        public BitGroupCollection FindMinimalFormImlicanrs()
        {
            BitGroupCollection result = new BitGroupCollection();
            ArrayList essentialRows = GetMinimalFormImlicanrsIndices();
            if (essentialRows == null)
            {
                return result;
            }
            for (int i = 0; i < essentialRows.Count; i++)
            {
                result.Add(_Implicanrs[(int)essentialRows[i]]);
            }
            // The implicants are sorted, so the result order does not depend on the order in which
            // they were picked.
            result.Sort(new BitGroupComparer());
            return result;
        }
    }
}
