/*
 * Checks each distribution by drawing 20000 samples from known parameters and estimating the
 * parameters back within a tolerance. Each one is also evaluated at one point of its density or
 * mass. Further tests cover the distribution finder's choice and its NaN result on too few values,
 * the histogram's binning, and parameter sets written as XML and in either byte order.
 * EstimateFromSamples holds the shared draw, interval and estimate steps.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using cylerel.Files;
using cylerel.Modelling.Probabililty_Distributions;
using Xunit;

namespace cylerel.Tests
{
    public class DistributionTests
    {
        private const int Samples = 20000;

        private static DistributionParameters EstimateFromSamples(IDistribution distribution, DistributionParameters parameters)
        {
            float[] data = distribution.GenerateRandom(Samples, parameters);
            Assert.Equal(Samples, data.Length);
            // The interval drawn for 2 must be positive.
            Assert.True(distribution.NextInterval(2, parameters) > 0);
            DistributionParameters estimated;
            distribution.Estimate(ref data, out estimated);
            return estimated;
        }

        [Fact]
        public void Beta_EstimatesItsParameters_AndGivesItsDensity()
        {
            Beta beta = new Beta();

            BetaParameters estimated = (BetaParameters)EstimateFromSamples(beta, new BetaParameters(2, 3));

            Assert.Equal(2f, estimated.Alpha, 0.3f);
            Assert.Equal(3f, estimated.Beta, 0.4f);
            // The Beta(2, 2) density is 6x(1 − x), which is 1.5 at x = 0.5, so GenerateNext gives
            // the density at its first argument.
            Assert.Equal(1.5f, beta.GenerateNext(0.5f, new BetaParameters(2, 2)), 3);
        }

        [Fact]
        public void Binomial_EstimatesItsParameters_AndGivesItsMass()
        {
            Binomial binomial = new Binomial();

            BinomialParameters estimated = (BinomialParameters)EstimateFromSamples(binomial, new BinomialParameters(20, 0.5f));

            Assert.InRange(estimated.N, 18, 22);
            Assert.Equal(0.5f, estimated.P, 0.05f);
            // For Binomial(4, 0.5), P(2) = 6 / 16 = 0.375.
            Assert.Equal(0.375f, binomial.GenerateNext(2, new BinomialParameters(4, 0.5f)), 3);
        }

        [Fact]
        public void Gamma_EstimatesItsParameters_AndGivesItsDensity()
        {
            Gamma gamma = new Gamma();

            GammaParameters estimated = (GammaParameters)EstimateFromSamples(gamma, new GammaParameters(3, 2));

            Assert.Equal(3f, estimated.R, 0.3f);
            Assert.Equal(2f, estimated.Alpha, 0.2f);
            // With the parameters (2, 1), x e^{-x} / Γ(2) at x = 1 is e^{-1}.
            Assert.Equal((float)Math.Exp(-1), gamma.GenerateNext(1, new GammaParameters(2, 1)), 3);
        }

        [Fact]
        public void Gauss_EstimatesItsParameters_AndGivesItsDensity()
        {
            Gauss gauss = new Gauss();

            GaussParameters estimated = (GaussParameters)EstimateFromSamples(gauss, new GaussParameters(10, 2));

            Assert.Equal(10f, estimated.Mu, 0.1f);
            Assert.Equal(2f, estimated.Sigma, 0.1f);
            // The standard normal density at 0 is 1 / √(2π).
            Assert.Equal((float)(1 / Math.Sqrt(2 * Math.PI)), gauss.GenerateNext(0, new GaussParameters(0, 1)), 4);
        }

        [Fact]
        public void Poisson_EstimatesItsParameter_AndGivesItsMass()
        {
            Poisson poisson = new Poisson();

            PoissonParameters estimated = (PoissonParameters)EstimateFromSamples(poisson, new PoissonParameters(20));

            Assert.Equal(20f, estimated.Lambda, 0.3f);
            // For Poisson(2), P(3) = e^{-2} · 8 / 6 ≈ 0.180.
            Assert.Equal(0.180f, poisson.GenerateNext(3, new PoissonParameters(2)), 3);
        }

        [Fact]
        public void DistributionFinder_PicksTheGaussForNormalData()
        {
            float[] data = new Gauss().GenerateRandom(5000, new GaussParameters(0, 1));
            float[] few = new float[10];
            IDistribution distribution;
            DistributionParameters parameters;

            // The returned coefficient rates the fit of the chosen distribution and must exceed
            // 0.7 here.
            float coefficient = new DistributionFinder().Estimate(ref data, out distribution, out parameters);

            Assert.IsType<Gauss>(distribution);
            Assert.True(coefficient > 0.7f);
            Assert.Equal(0f, ((GaussParameters)parameters).Mu, 0.1f);
            Assert.Equal(1f, ((GaussParameters)parameters).Sigma, 0.1f);
            // Ten values are too few, so the estimate is NaN and both outputs are null.
            Assert.True(float.IsNaN(new DistributionFinder().Estimate(ref few, out distribution, out parameters)));
            Assert.Null(distribution);
            Assert.Null(parameters);
        }

        private static T RoundTripThroughXml<T>(T parameters)
        {
            // The same serializer writes to a string and reads it back.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, parameters);
            return (T)serializer.Deserialize(new StringReader(writer.ToString()));
        }

        [Fact]
        public void Parameters_RoundTripThroughXml()
        {
            GaussParameters gauss = RoundTripThroughXml(new GaussParameters(1.5f, 0.25f));

            Assert.Equal(1.5f, gauss.Mu);
            Assert.Equal(0.25f, gauss.Sigma);
            Assert.Equal(3.5f, RoundTripThroughXml(new PoissonParameters(3.5f)).Lambda);

            // Each element is read past, so the next one in the document reads on.
            XmlReader reader = XmlReader.Create(new StringReader("<list><g R=\"1\" Alpha=\"2\" /><g R=\"3\" Alpha=\"4\" /></list>"));
            // Stepping into the list leaves the reader on the first g element.
            reader.ReadStartElement("list");
            GammaParameters first = new GammaParameters();
            GammaParameters second = new GammaParameters();
            first.ReadXml(reader);
            second.ReadXml(reader);
            Assert.Equal(new float[] { 1, 2, 3, 4 }, new[] { first.R, first.Alpha, second.R, second.Alpha });
        }

        [Fact]
        public void DiscreteHistogram_ScalesByTheSmallestValue_FirstSampleIncluded()
        {
            float[] data = { 0.5f, 1.5f };

            // Each value is divided by the smallest, 0.5, giving 1 and 3, so bins 1 and 3 count
            // one each, including the first sample.
            Assert.Equal(new float[] { 0, 1, 0, 1 }, new DistributionFinder().HistogramData(ref data, 4));
        }

        private static byte[] WriteBinary(DistributionParameters parameters, Endianness endianness, int offset = 0)
        {
            MemoryStream stream = new MemoryStream();
            // Zero bytes written before the writer is made set how far the parameters start from
            // the stream's beginning.
            stream.Write(new byte[offset], 0, offset);
            EndianBinaryWriter writer = new EndianBinaryWriter(stream, endianness);
            parameters.Write(ref writer);
            return stream.ToArray();
        }

        [Fact]
        public void Parameters_WriteInTheChosenByteOrder()
        {
            GaussParameters gauss = new GaussParameters(1, -2);

            // Mu is written before sigma, and each value's bytes reverse between the two byte
            // orders.
            Assert.Equal(new byte[] { 0x3F, 0x80, 0, 0, 0xC0, 0, 0, 0 }, WriteBinary(gauss, Endianness.BigEndian));
            Assert.Equal(new byte[] { 0, 0, 0x80, 0x3F, 0, 0, 0, 0xC0 }, WriteBinary(gauss, Endianness.LittleEndian));
            // N is written as a four-byte integer, followed by P. For the padded case below, 1 + 8
            // = 9 bytes round up to 12.
            Assert.Equal(new byte[] { 0, 0, 0, 5, 0x3F, 0, 0, 0 }, WriteBinary(new BinomialParameters(5, 0.5f), Endianness.BigEndian));
            // Written after one byte, the 8 bytes are padded to the next word.
            Assert.Equal(12, WriteBinary(gauss, Endianness.LittleEndian, 1).Length);
        }
    }
}
