/*
 * Compares the execution durations of each node in a selected process template with those of every
 * template in a list, and marks the nodes whose durations differ significantly. Render gathers
 * durations by node name for the reference and for each compared template. For each shared node
 * name it computes a p-value: a Welch t-test, or Mann-Whitney when the reference sample is large
 * and fails a normality check. It stores summary rows in Stats and selects or deselects the node
 * in its viewer using the 0.05 threshold. The summary classes turn those rows into LaTeX table
 * cells, and the t-test helpers keep the last computed means in instance fields.
 */
using Accord.Statistics;
using Accord.Statistics.Testing;
using PMCode.log;
using PMCode.models.tpa;
using static PMCode.models.tpa.InferredTPA;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using System;
using System.Collections.Generic;
using System.Linq;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.Stats.StatisticalSignificance
{
    /// <summary>
    /// Descriptive summary of one duration sample, filled in by the constructor: count, mean,
    /// sample standard deviation, median and quartiles.
    /// </summary>
    public class HypotesisVariableStats
    {
        public int N { get; set; }
        public double Mean { get; set; }
        public double SD { get; set; }
        public double Median { get; set; }

        /// <summary>
        /// IRL and IRH hold the lower and upper quartiles, printed as the bracketed range after the
        /// median.
        /// </summary>
        public double IRL { get; set; }
        public double IRH { get; set; }

        public HypotesisVariableStats(double[] data)
        {
            N = data.Length;
            Mean = Measures.Mean(data);
            // The true flag asks for the n−1 sample standard deviation, the same variance form
            // TTest uses.
            SD = Measures.StandardDeviation(data, true);
            Median = Measures.Median(data);
            IRL = Measures.LowerQuartile(data);
            IRH = Measures.UpperQuartile(data);
        }

        /// <summary>
        /// Builds the cells "N &amp; mean($\pm$sd) &amp; median [IRL, IRH]" for a LaTeX table. Each
        /// value is multiplied by factor before formatting, addsd and addriq drop the mean or
        /// median cell, and bf bolds every cell. Example: N=12, Mean=1.5, SD=0.25, factor 1000 and
        /// dformat "0" give "12 &amp; 1500($\pm$250) &amp; …", followed by the median cell.
        /// </summary>
        public string toRowTexFormat(double factor = 1, bool addriq=true, bool addsd=true, bool bf = false, string dformat = "0.00")
        {

            // Replace runs on this template, so the cell text is inserted once inside \textbf{}
            // even if that text itself contains @.
            string boldele = @"\textbf{@}";
            string cellMedian = "{0} [{1}, {2}]";
            string cellMedianIR = string.Format(cellMedian,
                (Median*factor).ToString(dformat),
                (IRL*factor).ToString(dformat), 
                (IRH*factor).ToString(dformat));
            string cellMeanSD = "{0}($\\pm${1})";
            string cellMeanSDRet = string.Format(cellMeanSD, (Mean*factor).ToString(dformat), (SD*factor).ToString(dformat));
            string Nret = N.ToString();
            if (bf)
            {

                Nret = boldele.Replace("@", Nret);
                cellMedianIR = boldele.Replace("@", cellMedianIR);
                cellMeanSDRet = boldele.Replace("@", cellMeanSDRet);

            }
            // N is always the first cell, and the optional cells follow in the order mean then
            // median, separated by LaTeX column separators.
            List<string> elementos = new List<string>() { Nret };
            if (addsd) elementos.Add(cellMeanSDRet);
            if (addriq) elementos.Add(cellMedianIR);
            return string.Join(" & ", elementos);
        }

    }

    /// <summary>
    /// One table row comparing a node's reference sample V0 with the compared sample V1, plus the
    /// p-value between them.
    /// </summary>
    public class TwoHypotesisVariableStats
    {
        public string Name;
        public HypotesisVariableStats V0;
        public HypotesisVariableStats V1;
        public double PValue;

        public string toRowTexFormat(double factor=1, bool addriq=true, bool addsd=true, string dformat = "0.00") {
            string boldele = @"\textbf{@}";
            // A p-value below 0.05 bolds the name, the p-value and every cell of both samples; NaN
            // compares false and stays plain.
            bool isSignificative = PValue < 0.05;
            string pvalueRet = PValue.ToString(dformat);
            string NameRet = Name.ToString();
            if (isSignificative)
            {
                
                pvalueRet = boldele.Replace("@", pvalueRet);
                NameRet = boldele.Replace("@", NameRet);

            }

            string rowFormat = "{0} & {1} & {2} & {3}";
            // Produces "Name & V0 cells & V1 cells & p"; no row terminator is added here.
            return string.Format(rowFormat, NameRet,V0.toRowTexFormat(factor, addriq, addsd, isSignificative, dformat), V1.toRowTexFormat(factor, addriq, addsd, isSignificative, dformat), pvalueRet);
        }
    }

    public class TStudentTestRender : ITPARenderMap
    {

        /// <summary>
        /// The outer key is the template name and the inner key is the node name; the whole map is
        /// rebuilt on each Render call, so it reflects only the latest run.
        /// </summary>
        public Dictionary<string, Dictionary<string, TwoHypotesisVariableStats>> Stats = new Dictionary<string, Dictionary<string, TwoHypotesisVariableStats>>();

    public void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
            Stats = new Dictionary<string, Dictionary<string, TwoHypotesisVariableStats>>();
            // The selected viewer's template is the reference: its durations are always samples1
            // (V0) and decide the size check before Mann-Whitney.
            Dictionary<string, List<double>> ws = getNodesDurationsVectors(SelectedViewer.getTemplate());
            foreach (TPAViewerEngine vi in ViewerList)
            {
                
                Dictionary<string, TwoHypotesisVariableStats> modelStats = new Dictionary<string, TwoHypotesisVariableStats>();
                // Add throws when two viewers share a template name, and because this is outside
                // the try, that exception leaves Render.
                Stats.Add(vi.getTemplate().Name,modelStats);
                Dictionary<string, List<double>> vs = getNodesDurationsVectors(vi.getTemplate());
                // Samples are pooled by node name, so several nodes with the same name share one
                // p-value and are all selected or deselected together.
                foreach (TPATemplate.Node n in vi.getTemplate().Nodes)
                {
                    if (ws.ContainsKey(n.Name) && vs.ContainsKey(n.Name))
                    {

                        
                        
                        double[] samples1 = ws[n.Name].ToArray();
                        double[] samples2 = vs[n.Name].ToArray();
                        
                        // Any exception inside this block is swallowed, which leaves that node's
                        // selection and row untouched.
                        try
                        {

                            // Each sample is tested against a normal distribution fitted with its
                            // own mean and sample SD; Significant means normality is rejected.
                            var normalTest1 = new KolmogorovSmirnovTest(samples1, new Accord.Statistics.Distributions.Univariate.NormalDistribution(Measures.Mean(samples1), Measures.StandardDeviation(samples1, true)));
                            var normalTest2 = new KolmogorovSmirnovTest(samples2, new Accord.Statistics.Distributions.Univariate.NormalDistribution(Measures.Mean(samples2), Measures.StandardDeviation(samples2, true)));


                            // Welch t-test by default. It is replaced by Mann-Whitney only when
                            // the reference has more than 50 samples and at least one
                            // Kolmogorov-Smirnov test is significant.
                            double pValue = TTest(samples1, samples2);
                            if (samples1.Length > 50 && (normalTest1.Significant || normalTest2.Significant)) {
                                //             H0: Distribution is normal
                                //             p < 0.05 -> Reject H0 Distribution dont'n follow normal distribution
                                //             p >= 0.05 -> We can assure distribution follow normal distribution
                                // Filter By Normality Test
                                try
                                {

                                    // Mann-Whitney compares the samples by rank; if it throws, a
                                    // message box names the node and the t-test p-value is kept.
                                    MannWhitneyWilcoxonTest MAnW = new MannWhitneyWilcoxonTest(samples1,samples2);
                                    pValue = MAnW.PValue;
                                }
                                catch
                                {
                                    System.Windows.MessageBox.Show("Unable to Discover P-Value in " + n.Name +" Node");
                                }                            
                            }
                            // A NaN p-value adds no row. For example, two zero-variance samples
                            // with equal means give t = 0/0. The first node seen with a given name
                            // wins.
                            if (!modelStats.ContainsKey(n.Name) && !double.IsNaN(pValue)) {
                                TwoHypotesisVariableStats therow = new TwoHypotesisVariableStats()
                                {
                                    Name = n.Name,
                                    PValue = pValue,
                                    V0 = new HypotesisVariableStats(samples1),
                                    V1 = new HypotesisVariableStats(samples2)
                                };
                                modelStats.Add(n.Name, therow);
                            }
                            // 1 H0: ¯x1 - ¯x2 = 0, Equal mean statistically
                            // p < 0.05 --> Reject H0 -->    Statistically Significative
                            // p >= 0.05 --> Accept H0 --> Statistically similar medians
                            if (pValue < 0.05)
                            {
                                ((ElementoTPA)vi.nodos[n.Id]).Selecciona();
                                // The visual element and the Selected flag are updated together; a
                                // NaN p-value falls to the else branch and deselects the node.
                                vi.nodos[n.Id].Selected = true;
                            }
                            else {
                                ((ElementoTPA)vi.nodos[n.Id]).Deselecciona();
                                vi.nodos[n.Id].Selected = false;
                            }

                        }
                        catch { }
                    }

                }
            }
        }

        /// <summary>
        /// Maps each node name to the durations of every node with that name, appended in node
        /// order.
        /// </summary>
        private Dictionary<string, List<double>> getNodesDurationsVectors(TPATemplate t) {
            Dictionary<string, List<double>> lRet = new Dictionary<string, List<double>>();
            foreach (TPATemplate.Node n in t.Nodes) {
                if (!lRet.ContainsKey(n.Name)) {
                    lRet[n.Name] = new List<double>();
                }
                lRet[n.Name].AddRange(getDurationsVector(n));
            }
            return lRet;
        }

        private double[] getDurationsVector(TPATemplate.Node n)
        {
            InferredNodeSkin mSkin = new InferredNodeSkin(n);
            // Seconds from Start to End for each logged execution; End is nullable, and .Value
            // throws for an execution that has no end.
            double[] ret = mSkin.stats.PMLogExecutions.Select(e => (e.End.Value - e.Start).TotalSeconds).ToArray();
            return ret;
        }



        #region FROM WS TO TEST

        // Calculate P-Value
        private  double TTest(double[] x, double[] y)
        {
            // Computes the Welch t statistic and the Welch–Satterthwaite degrees of freedom, then
            // gets a two-sided p-value from Student. Example: x={1,2,3} and y={4,5,6} give means 2
            // and 5, variances 1 and 1, SEd=√(2/3)≈0.816, t≈−3.674 and df=(2/3)²/(1/18+1/18)=4.
            double sumx = 0;
            double sumy = 0;
            for (int i = 0; i < x.Length; i++) sumx += x[i];
            for (int i = 0; i < y.Length; i++) sumy += y[i];
            int nx = x.Length;
            int ny = y.Length;
            // meanX and meanY are stored in fields, so they hold the means of the last pair
            // tested.
            meanX = sumx / nx;
            meanY = sumy / ny;
            double sumsqx = 0.0;
            double sumsqy = 0.0;
            for (int i = 0; i < nx; i++) sumsqx += (x[i] - meanX) * (x[i] - meanX);
            for (int i = 0; i < ny; i++) sumsqy += (y[i] - meanY) * (y[i] - meanY);
            // Sample variances use n−1, so a one-element sample gives 0/0, which is NaN.
            double v1 = sumsqx / (nx - 1);
            double v2 = sumsqy / (ny - 1);
            double M = meanX - meanY;
            double SEd = Math.Sqrt(v1 / nx + v2 / ny);
            double tvalue = M / SEd;
            // t_calc is the squared sum of the variance terms, the numerator of the
            // degrees-of-freedom formula; n1 and n2 form its denominator.
            double t_calc = (v1 / nx + v2 / ny) * (v1 / nx + v2 / ny);
            double n1 = (((v1 / nx) * (v1 / nx)) / (nx - 1));
            double n2 = (((v2 / ny) * (v2 / ny)) / (ny - 1));
            double Nsum = n1 + n2;
            double dfvalue = t_calc / Nsum;
            double pvalue = Student(tvalue, dfvalue);
            Console.WriteLine("mean of x = " + meanX.ToString("F2"));
            Console.WriteLine("mean of y = " + meanY.ToString("F2"));
            Console.WriteLine("t = " + tvalue.ToString("F4"));
            Console.WriteLine("df = " + dfvalue.ToString("F3"));
            Console.WriteLine("p-value = " + pvalue.ToString("F5"));
            return (pvalue);
        }

        /// <summary>
        /// Turns a t statistic and a possibly fractional df into a two-sided p-value by mapping t
        /// to an approximately standard normal deviate and doubling its tail.
        /// </summary>
        private double Student(double t, double df)
        {
            double S;
            double A1, B1;
            double out_105;

            S = df;
            // Squaring drops the sign, so t and −t give the same p-value.
            t = t * t;
            double j = t / S;
            A1 = j + 1;
            // For tiny t²/df the logarithm is skipped, since log(1+j)≈j there.
            if ((j) > 1E-6) j = Math.Log(A1);
            B1 = S - 0.5;
            A1 = 48 * B1 * B1;
            j *= B1;
            // A polynomial correction on the scaled log term; its square root is the normal
            // deviate.
            j = (((((-0.4 * j - 3.3) * j - 24) * j - 85.5) /
            (0.8 * j * j + 100 + A1) + j + 3) /
            A1 + 1) * Math.Sqrt(j);
            // Gauss(−j) is the lower tail at −j, which equals the upper tail at j, so doubling it
            // gives the two-sided probability.
            out_105=2*Gauss(-j);
            return (out_105);
        }

        double meanX ;
        double meanY ;


        /// <summary>
        /// Standard normal cumulative probability at z, from piecewise polynomials in |z|/2;
        /// Gauss(0) is 0.5, and from |z| = 6 the result saturates to 1 or 0.
        /// </summary>
        private double Gauss(double z)
        {
            double zz, out_102;
            // out_102 is the probability of falling within ±|z|; the final lines split the
            // remainder between the tails according to the sign of z.
            if (z == 0) out_102 = 0; else
            {
                zz = Math.Abs(z) / 2;
                if (zz >= 3.0)
                {
                    out_102 = 1;
                }
                else if (zz < 1.0)
                {
                    double w = zz * zz;
                    out_102 = ((((((((0.000124818987 * w
                         - 0.001075204047) * w + 0.005198775019) * w
                         - 0.019198292004) * w + 0.059054035642) * w
                         - 0.151968751364) * w + 0.319152932694) * w
                         - 0.531923007300) * w + 0.797884560593) * zz * 2.0;
                }
                else
                {
                    // The second polynomial is centred at |z|/2 = 2 and covers 1 ≤ |z|/2 < 3.
                    zz = zz - 2.0;
                    out_102 = (((((((((((((-0.000045255659 * zz
                         + 0.000152529290) * zz - 0.000019538132) * zz
                         - 0.000676904986) * zz + 0.001390604284) * zz
                         - 0.000794620820) * zz - 0.002034254874) * zz
                         + 0.006549791214) * zz - 0.010557625006) * zz
                         + 0.011630447319) * zz - 0.009279453341) * zz
                         + 0.005353579108) * zz - 0.002141268741) * zz
                         + 0.000535310849) * zz + 0.999936657524;
                }
            }
            // Example: z = 0 leaves out_102 at 0, and the function returns (1 − 0)/2 = 0.5.
            if (z > 0) return ((out_102 + 1) / 2);
            return ((1 - out_102) / 2);
        }
        #endregion
    }
}
