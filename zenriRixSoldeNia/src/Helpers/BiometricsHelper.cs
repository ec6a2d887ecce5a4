using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace zenriRix.SoldeNia.Helpers {
    public class BiometricsHelper {

        #region VERIFINGER BIOMETRICS SDK FUNCTIONS
        /// <summary>
        /// Converts the specified template to a new template format.
        /// </summary>
        /// <param name="inFormat">In format.</param>
        /// <param name="inSize">Size of in.</param>
        /// <param name="inTemplate">The in template.</param>
        /// <param name="outFormat">Out format.</param>
        /// <param name="outSize">Size of out.</param>
        /// <param name="outTemplate">The out template.</param>
        /// <returns><see cref="int"/> template return value of the inbuilt C calls.</returns>
        [DllImport("SgTemplateCvrt.dll", EntryPoint = "SGUTIL_ConvertTemplate", SetLastError = true)]
        private static extern int SGUTIL_ConvertTemplate(int inFormat, int inSize,
           byte[] inTemplate, int outFormat, int outSize, byte[] outTemplate);

        /// <summary>
        /// Gets the size of the out template.
        /// </summary>
        /// <param name="inFormat">In format.</param>
        /// <param name="inSize">Size of in.</param>
        /// <param name="inTemplate">The in template.</param>
        /// <param name="outFormat">Out format.</param>
        /// <param name="outSize">Size of out.</param>
        /// <returns>System.Int32.</returns>
        [DllImport("SgTemplateCvrt.dll", EntryPoint = "SGUTIL_GetOutTemplateSize")]
        private static extern int SGUTIL_GetOutTemplateSize(int inFormat, int inSize,
            byte[] inTemplate, int outFormat, ref int outSize);
        #endregion
        
        #region METHODS
        /// <summary>
        /// Converts the template and returns the byte at index 29 of the converted template as an
        /// int in the range 0 to 255. Any exception, from either native call or from indexing,
        /// makes the method return 0.
        /// </summary>
        internal static int GetMinutiaeMetrics(byte[] template) {
            try {
                byte[] outTemplate;
                int inSize = 400;
                int outSize = 0;

                // The output size is queried first so the conversion writes into a buffer of
                // exactly that size. Both calls must get the same formats and input size.
                SGUTIL_GetOutTemplateSize(512, inSize, template, 256, ref outSize);
                outTemplate = new byte[outSize];
                SGUTIL_ConvertTemplate(512, inSize, template, 256, outSize, outTemplate);
                // If outSize is under 30, this index throws and the catch returns 0.
                return outTemplate[29];
            } catch (Exception) {
            }

            return 0; //if this returns 0 ensure templateType returns None
        }
        #endregion
    }
}
