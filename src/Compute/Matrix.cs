/*
 * A dense matrix of doubles, indexed [row, column]. CompensationInfo fills it cell by cell, asks
 * for its determinant and inverts it; both are computed by MathNet.Numerics.
 */
using MathNet.Numerics.LinearAlgebra;

namespace Compute
{
    public class Matrix
    {
        private Matrix<double> m_Data;

        public Matrix(int nRowCount, int nColCount)
        {
            m_Data = Matrix<double>.Build.Dense(nRowCount, nColCount);
        }

        private Matrix(Matrix<double> data)
        {
            m_Data = data;
        }

        public double this[int nRow, int nCol]
        {
            get { return m_Data[nRow, nCol]; }
            set { m_Data[nRow, nCol] = value; }
        }

        public void SetValue(int nRow, int nCol, double value)
        {
            m_Data[nRow, nCol] = value;
        }

        public double Determinant()
        {
            return m_Data.Determinant();
        }

        /// <summary>
        /// Returns the inverse as a new matrix; callers check Determinant first, since a singular
        /// matrix has none.
        /// </summary>
        public Matrix Invert()
        {
            return new Matrix(m_Data.Inverse());
        }
    }
}
