/*
 * For KPIs with raw values: the constructor runs ComputeScalar over every given model to record
 * the largest and smallest results, and ComputeNormalized divides a model's value by that largest
 * one.
 */
using PMCode.models;
using System.Collections.Generic;

namespace telvatia.pmapp.iKPI
{
    public abstract class ScalarAbstraction : BaseAbstraction
    {
        /// <summary>
        /// Max value of the scalar function
        /// </summary>
        public virtual double Max { get; set; } = double.MinValue;

        /// <summary>
        /// Min value of the scalar function
        /// </summary>
        public virtual double Min { get; set; } = double.MaxValue;

        public abstract double Compute(iTPAModel tpa);

        public ScalarAbstraction(IEnumerable<iTPAModel> _all)
        {
            InitStats(_all);
        }

        /// <summary>
        /// Max starts at double.MinValue and Min at double.MaxValue, so the first value checked
        /// sets both.
        /// </summary>
        protected void CompruebaLimites(double valor)
        {
            if (valor > Max)
                Max = valor;
            if (valor < Min)
                Min = valor;
        }

        private void InitStats(IEnumerable<iTPAModel> _all)
        {
            foreach (iTPAModel tpa in _all)
            {
                double value = ComputeScalar(tpa);
                CompruebaLimites(value);
            }
        }

        public override double ComputeScalar(iTPAModel tpa)
        {
            return this.Compute(tpa);
        }

        public override double ComputeNormalized(iTPAModel tpa)
        {
            double value = this.ComputeScalar(tpa);

            // E.g. values 10, 40 and 50 seen at construction give Max 50, so a model scoring 25
            // normalizes to 0.5.
            return value / Max;
        }
    }
}
