/*
 * Fits each curve-fitting model to points generated from known parameters and checks the
 * parameters or the fit quality it reports. Regress takes x and y by ref and returns the fitted
 * Regression. Parameters reads RegressionParameters in the model's own order as doubles. Further
 * tests perturb a fitted model's parameters or replace its RegressionDelegate, then refine it in
 * place with NonLinearRegression's GNInvoker or LMInvoker. BestFit is expected to hand back the
 * model instance with the highest Pearson coefficient.
 */
using System;
using cylerel.Modelling.Curve_Fitting;
using Xunit;

namespace cylerel.Tests
{
    public class RegressionTests
    {
        private static double[] Range(double start, double step, int count)
        {
            double[] x = new double[count];
            for (int i = 0; i < count; i++)
            {
                // The values are computed as start + i * step rather than by repeated addition, so
                // rounding error does not accumulate along the range.
                x[i] = start + i * step;
            }
            return x;
        }

        private static double[] Apply(double[] x, Func<double, double> f)
        {
            return Array.ConvertAll(x, v => f(v));
        }

        private static double[] Parameters(Regression model)
        {
            // Each parameter is converted with its explicit conversion to double, so arrays of
            // expected doubles can be compared directly.
            return Array.ConvertAll(model.RegressionParameters, p => (double)p);
        }

        [Fact]
        public void LinearModel_FitsALine()
        {
            double[] x = { 1, 2, 3, 4 };
            double[] y = Apply(x, v => 2 * v + 1);
            double[] flatX = { 2, 2 };
            double[] flatY = { 1, 3 };

            // For y = 2x + 1 the parameters come back intercept first: {1, 2}.
            Regression model = new LinearModel().Regress(ref x, ref y);

            Assert.Equal(new[] { 1.0, 2.0 }, Parameters(model));
            Assert.Equal(1.0, model.PearsonCoefficient, 10);
            Assert.True(model.Finished);
            // Both points share x = 2, so no line through them is defined, and the test expects
            // both parameters to be 0.
            Assert.Equal(new[] { 0.0, 0.0 }, Parameters(new LinearModel().Regress(ref flatX, ref flatY)));
        }

        [Fact]
        public void PolynomialModel_FitsAParabola()
        {
            double[] x = { -2, -1, 0, 1, 2, 3 };
            double[] y = Apply(x, v => 1 - 2 * v + 0.5 * v * v);
            PolynomialModel model = new PolynomialModel();
            float fitted = 0;

            model.Regress(ref x, ref y, 2);
            // Parameters are ordered constant first. At x = 4, 1 - 8 + 0.5 * 16 = 1.
            model.FittedValue(4, ref fitted);

            Assert.Equal(new[] { 1.0, -2.0, 0.5 }, Parameters(model), new ToleranceComparer(1e-9));
            Assert.Equal(1f, fitted, 4);
            Assert.Equal(CurveType.Polynomial, model.CurveType);
        }

        [Fact]
        public void ExponentialModel_FindsItsParameters()
        {
            double[] x = Range(1, 1, 10);
            double[] y = Apply(x, v => 2 * Math.Exp(0.3 * v));

            Regression model = new ExponentialModel().Regress(ref x, ref y);
            double[] fromZero = Range(0, 1, 10);
            double[] yFromZero = Apply(fromZero, v => 2 * Math.Exp(0.3 * v));

            Assert.Equal(new[] { 2.0, 0.3 }, Parameters(model), new ToleranceComparer(1e-4));
            // The second fit includes x = 0 and must still find a = 2 and b = 0.3.
            Assert.Equal(new[] { 2.0, 0.3 }, Parameters(new ExponentialModel().Regress(ref fromZero, ref yFromZero)), new ToleranceComparer(1e-4));
        }

        [Fact]
        public void SinusoidalModel_FindsItsParameters()
        {
            // x runs from 0 to 5000, so 0.0013 x spans 6.5 rad, just over one period. Expected
            // parameters are offset, amplitude, angular frequency and phase.
            double[] x = Range(0, 50, 101);
            double[] y = Apply(x, v => 1 + 2 * Math.Cos(0.0013 * v + 0.2));

            Regression model = new SinusoidalModel().Regress(ref x, ref y);

            Assert.Equal(new[] { 1.0, 2.0, 0.0013, 0.2 }, Parameters(model), new ToleranceComparer(1e-4));
        }

        [Fact]
        public void VaporPressureAndWeibullModels_FitTheirCurves()
        {
            double[] x = Range(1, 0.5, 20);
            double[] vapor = Apply(x, v => Math.Exp(1 - 2 / v + 0.5 * Math.Log(v)));
            double[] weibull = Apply(x, v => 10 - 8 * Math.Exp(-0.2 * Math.Pow(v, 1.5)));

            // Only the quality of these fits is checked, not their parameters.
            Assert.True(new VaporPressureModel().Regress(ref x, ref vapor).PearsonCoefficient > 0.99);
            Assert.True(new WeibullModel().Regress(ref x, ref weibull).PearsonCoefficient > 0.99);
        }

        [Fact]
        public void GNInvoker_RefinesTheExponentialFit()
        {
            double[] x = Range(1, 1, 10);
            double[] y = Apply(x, v => 2 * Math.Exp(0.3 * v));
            ExponentialModel model = new ExponentialModel();
            model.Regress(ref x, ref y);
            // The fitted values are moved off 2 and 0.3, so GNInvoker has to bring them back
            // within 1e-4.
            model.RegressionParameters[0].Value = 1.8;
            model.RegressionParameters[1].Value = 0.31;

            new NonLinearRegression(1e-8, 10, Decomposition.SingularValueDecomposition).GNInvoker(model);

            Assert.Equal(new[] { 2.0, 0.3 }, Parameters(model), new ToleranceComparer(1e-4));
        }

        [Fact]
        public void LMInvoker_GoesOnThroughSVD_WhenTheNormalMatrixIsSingular_AndPassesOtherFailuresOn()
        {
            // y = a x: b has no effect, so its row and column of the normal matrix are zero and
            // the LU solve finds it singular.
            double[] x = { 1, 2, 3, 4 };
            double[] y = { 3, 6, 9, 12 };
            LinearModel model = new LinearModel();
            model.Regress(ref x, ref y);
            model.RegressionParameters[0].Value = 0.5;
            model.RegressionParameters[1].Value = 7;
            // The delegate now ignores the second parameter, making the model y = a x.
            model.RegressionDelegate = () => (double)model.RegressionParameters[0] * (double)model.ObservedParameters[0];

            new NonLinearRegression(1e-12, 50, Decomposition.LUDecomposition).LMInvoker(model);

            // a converges to 3 from y = 3x, while b, which has no effect, is expected to remain at
            // 7.
            Assert.Equal(new[] { 3.0, 7.0 }, Parameters(model), new ToleranceComparer(1e-6));
            // An exception that is not a singular solve is expected to come out of LMInvoker
            // unchanged.
            model.RegressionDelegate = () => throw new ArithmeticException();
            Assert.Throws<ArithmeticException>(() => new NonLinearRegression(1e-12, 50, Decomposition.LUDecomposition).LMInvoker(model));
        }

        [Fact]
        public void BestFit_PicksTheModelWithTheHighestPearsonCoefficient()
        {
            double[] x = Range(0, 50, 101);
            double[] sine = Apply(x, v => 1 + 2 * Math.Cos(0.0013 * v + 0.2));
            double[] lineX = Range(1, 1, 10);
            double[] line = Apply(lineX, v => 3 * v - 2);

            Regression sinusoid = new BestFit().Regress(ref x, ref sine);
            Regression straight = new BestFit().Regress(ref lineX, ref line);

            Assert.IsType<SinusoidalModel>(sinusoid);
            Assert.Equal(1.0, straight.PearsonCoefficient, 8);
            for (int i = 0; i < lineX.Length; i++)
            {
                // Setting the observed x and then calling the delegate evaluates the fitted curve
                // there, which must reproduce 3x - 2.
                straight.ObservedParameters[0].Value = lineX[i];
                Assert.Equal(line[i], straight.RegressionDelegate(), 4);
            }
        }
    }
}
