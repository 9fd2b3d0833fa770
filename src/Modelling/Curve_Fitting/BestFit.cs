using System;
using System.Collections.Generic;
using System.Reflection;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>        
    /// Chooses a Regression model based on a specified or default Pearson value 
    /// of the regression. Pearson Coefficient should always be maximized. If the 
    /// pearson value index set by the user is never achieved, the model will throw 
    /// a best fit model with the largest pearson achieved.
    /// </summary>
    [Serializable]
    [RegressionModel("Best Fit Model")]
    public class BestFit : Regression
    {
        private double[] m_dataX = null;
        private double[] m_dataY = null;
        private double m_targetPearson = 0;


        /// <summary>
        /// Best Fit constructor.
        /// </summary>
        public 
            BestFit()
        {            
        }

        /// <summary>
        /// Submitted and calculates the best regression model to fit the curve
        /// with the specified pearson target. If the pearson target is not achieved
        /// a best fit model with the maximum pearson will be returned.
        /// </summary>
        /// <param name="dataX">Independent variable array.</param>
        /// <param name="dataY">Dependant variable array.</param>
        /// <param name="targetPearson">Target Pearson Coefficient.</param>
        /// <returns>Returns the Regression model which best fits the curve.</returns>
        public Regression Regress(ref double[] dataX, ref double[] dataY, double targetPearson)
        {           
            m_dataX = dataX;
            m_dataY = dataY;
            m_targetPearson = targetPearson;
                        
            List<Type> regressionModels = Helper.GetModelsList();
            // Count minus one equals the length of regressionList when the model list contains
            // BestFit, because BestFit is skipped below.
            int modelLength = regressionModels.Count - 1;
            List<Regression> regressionList = new List<Regression>();

            foreach (Type t in regressionModels)
            {
                // BestFit is excluded so it never builds and fits itself recursively.
                if (t != typeof(BestFit))
                {
                    ConstructorInfo[] constructors = t.GetConstructors();
                    object[] constructorArgument = null;
                    Regression modelInvoker = null;
                    // Each model is built through its parameterless constructor, so every listed
                    // model type needs one.
                    foreach (ConstructorInfo c in constructors)
                    {
                        if (c.GetParameters().Length == 0)
                        {
                            modelInvoker = c.Invoke(constructorArgument) as Regression;
                            break;
                        }
                    }
                    regressionList.Add(modelInvoker);//Call default constructor.
                }
            }
            for (int i = 0; i < regressionList.Count; i++)
            {
                // Every candidate is fitted to the same arrays before any coefficient is compared.
                regressionList[i].Regress(ref dataX, ref dataY);
            }

            // The best value starts at 0, so a model is chosen only with a strictly positive
            // coefficient. If none exceeds 0, the first model is returned. On a tie the earlier
            // model is kept, because the comparison is strict.
            double bestPearson = 0;
            int chosenRegressionModel = 0;
            for (int i = 0; i < modelLength; i++)
            {
                double pearsonCoefficient = regressionList[i].PearsonCoefficient;

                if (pearsonCoefficient > bestPearson)
                {
                    bestPearson = pearsonCoefficient;
                    chosenRegressionModel = i;
                }

            }
            return regressionList[chosenRegressionModel];
        }

        /// <summary>
        /// Regresses the dataset to find a regression model with an best fit
        /// pearson coefficient.
        /// </summary>
        /// <param name="dataX">Independent variable array.</param>
        /// <param name="dataY">Dependant variable array.</param>
        /// <returns>Returns a regression model with a best fit pearson coefficient.</returns>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            // The default target Pearson coefficient is 0.99.
            return Regress(ref dataX, ref dataY, 0.99);
        }

       /// <summary>
       /// Returns the name of BestFit
       /// </summary>
       /// <returns>Returns the string "BestFit Model".</returns>
        public override string ToString()
        {
            return "BestFit Model";
        }

    }


}
