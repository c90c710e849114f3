/*
 * Fits the four coefficients of Rut = A*Pass^B + C*(e^(D*Pass)-1) to the pass and rut arrays given
 * to the constructor. It uses either a bounded Levenberg-Marquardt search with the analytic
 * gradient from Partial, or an unbounded Nelder-Mead simplex on the sum of squares. Both solvers
 * start from their own stored settings, not from the constructor's guess. Both finish through
 * Keep, which replaces the shared coef array and records the iteration count and residual.
 * GetMinimumSlope reads coef, so it reports on the initial guess until a solver has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;

namespace AlneRel
{
    /// <summary>
    /// Fits the NCAT rut model Rut = A*Pass^B + C*(e^(D*Pass)-1) to passes and rut depths, and
    /// finds where the fitted curve is flattest (the creep point).
    /// </summary>
    public class SolveFit
    {
        /// <summary>
        /// The arrays are read in parallel: Residual reads ruts[i] for every index of passes, so
        /// ruts needs at least as many entries as passes.
        /// </summary>
        private readonly double[] passes, ruts;
        /// <summary>
        /// Coefficients in the order A, B, C, D; SolveForY, Solve1stDerivative and Partial index
        /// them 0 to 3.
        /// </summary>
        private double[] coef;

        /// <summary>
        /// Set only by Keep: the solver's own count, or NelderIter when the simplex stopped at its
        /// limit.
        /// </summary>
        public int Iterations;
        /// <summary>
        /// Sum of squared rut errors of the coefficients last kept.
        /// </summary>
        public double SumSquares;

        /// <summary>
        /// initGuess is the start used until a solver runs; each solver starts from its own
        /// settings (LevenInit or NeldInit).
        /// </summary>
        public SolveFit(double[] x, double[] y, double[] initGuess)
        {
            passes = x;
            ruts = y;
            coef = initGuess;
        }

        public double[] SolveLevenbergMarquardt(double[] lower, double[] upper)
        {
            Properties.Settings s = Properties.Settings.Default;
            double[] start = { s.LevenInitA, s.LevenInitB, s.LevenInitC, s.LevenInitD };
            // The model's values are SolveForY at each pass, and its Jacobian comes from Partial
            // with one column per coefficient, so no numeric differencing is needed.
            IObjectiveModel model = ObjectiveFunction.NonlinearModel(
                (p, x) => Vector<double>.Build.Dense(x.Count, i => SolveForY(x[i], p.ToArray())),
                (p, x) => Matrix<double>.Build.Dense(x.Count, 4, (i, j) => Partial(x[i], p, j)),
                Vector<double>.Build.DenseOfArray(passes), Vector<double>.Build.DenseOfArray(ruts));
            // Arguments in order: initial damping, then the gradient, step and function
            // tolerances, then the iteration cap.
            LevenbergMarquardtMinimizer solver = new LevenbergMarquardtMinimizer(s.LevenInitMu, s.LevenGradTol, s.LevenStepTol, s.LevenFunTol, s.LevenIter);
            // lower and upper must each hold four bounds in A, B, C, D order; the two nulls give
            // no scales and no fixed coefficients.
            NonlinearMinimizationResult result = solver.FindMinimum(model, Vector<double>.Build.DenseOfArray(start),
                Vector<double>.Build.DenseOfArray(lower), Vector<double>.Build.DenseOfArray(upper), null, null);
            return Keep(result.MinimizingPoint.ToArray(), result.Iterations);
        }

        public double[] SolveNelderMeadSimplex()
        {
            Properties.Settings s = Properties.Settings.Default;
            double[] start = { s.NeldInitA, s.NeldInitB, s.NeldInitC, s.NeldInitD };
            NelderMeadSimplex solver = new NelderMeadSimplex(s.NelderConvTol, s.NelderIter);
            // NelderIter caps the search: when it is reached, the best point evaluated is kept.
            double[] best = start;
            // least starts at the start point's residual, so best only moves to a point that
            // improves on it.
            double least = Residual(start);
            try
            {
                MinimizationResult result = solver.FindMinimum(ObjectiveFunction.Value(p =>
                {
                    // Every evaluation is checked, including points the simplex later discards, so
                    // best is the lowest residual seen anywhere in the search.
                    double sum = Residual(p.ToArray());
                    if (sum < least)
                    {
                        least = sum;
                        // ToArray copies the vector, so best is not changed by later evaluations.
                        best = p.ToArray();
                    }
                    return sum;
                }), Vector<double>.Build.DenseOfArray(start));
                return Keep(result.MinimizingPoint.ToArray(), result.Iterations);
            }
            catch (MaximumIterationsException)
            {
                // The cap itself is reported as the iteration count.
                return Keep(best, s.NelderIter);
            }
        }

        private double[] Keep(double[] found, int iterations)
        {
            // Every solver result passes through here, so coef, Iterations and SumSquares always
            // describe the same fit.
            coef = found;
            Iterations = iterations;
            SumSquares = Residual(found);
            return found;
        }

        private double Residual(double[] p)
        {
            // With no passes the result is 0.
            double sum = 0;
            for (int i = 0; i < passes.Length; i++)
            {
                double d = ruts[i] - SolveForY(passes[i], p);
                sum += d * d;
            }
            return sum;
        }

        private static double Partial(double x, Vector<double> p, int which)
        {
            // Derivatives of the model with respect to A, B, C and D for which = 0 to 3; any other
            // value falls to the D case.
            switch (which)
            {
                case 0: return Math.Pow(x, p[1]);
                // The derivative of A*x^B in B is A*x^B*ln x. ln is undefined at x <= 0, so 0 is
                // used there, which matches the limit at x = 0 when B > 0.
                case 1: return x > 0 ? p[0] * Math.Pow(x, p[1]) * Math.Log(x) : 0;
                case 2: return Math.Exp(p[3] * x) - 1;
                default: return p[2] * x * Math.Exp(p[3] * x);
            }
        }

        /// <summary>
        /// Takes the coefficients as a parameter rather than reading the field, so the solvers can
        /// evaluate trial points.
        /// </summary>
        public double SolveForY(double x, double[] coef)
        {
            return coef[0] * Math.Pow(x, coef[1]) + coef[2] * (Math.Exp(coef[3] * x) - 1);
        }

        public double Solve1stDerivative(double x, double[] coef)
        {
            // At x = 0 with B < 1 the power term has a negative exponent: B = 0.3 gives
            // Math.Pow(0, -0.7) = infinity. This is why GetMinimumSlope skips pass 0.
            return coef[0] * coef[1] * Math.Pow(x, coef[1] - 1) + coef[2] * coef[3] * Math.Exp(coef[3] * x);
        }

        /// <summary>
        /// Evaluates the fitted curve at each data pass (xs, ys) and returns the pass, fitted rut,
        /// index and slope where the fitted slope is least.
        /// </summary>
        public void GetMinimumSlope(out double x, out double y, out int index, out List<double> xs, out List<double> ys, out double slope)
        {
            xs = passes.ToList();
            ys = passes.Select(p => SolveForY(p, coef)).ToList();
            // If no pass is above 0, index stays -1, x and y stay 0, and slope stays
            // double.MaxValue.
            x = y = 0;
            index = -1;
            slope = double.MaxValue;
            for (int i = 0; i < passes.Length; i++)
            {
                double d = Solve1stDerivative(passes[i], coef);
                // With A, C, D > 0 and 0 < B < 1, the power term's slope falls with passes while
                // the exponential term's slope rises, so the least slope lies between them. The
                // strict < keeps the earlier pass on a tie.
                if (passes[i] > 0 && d < slope)
                {
                    slope = d;
                    index = i;
                    x = passes[i];
                    y = ys[i];
                }
            }
        }
    }
}
