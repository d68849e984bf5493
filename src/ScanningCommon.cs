/*
 * Fits a configured crop rectangle inside the scanner bed. Crop values are always divided by
 * currentDPI, and the bed size is divided too when applyDPI is set. An origin outside the bed
 * shows a message and returns an empty rectangle. An oversized or zero extent is clipped to the
 * remaining bed. For example, with DPI 200, cropX 400 becomes 2, a bed width of 1700 becomes 8.5,
 * and cropW 0 becomes 6.5, which returns a width of 1300.
 */
using Velneto.RISr2.Lib;

namespace r2Atalasoft
{
	class ScanningCommon
	{
        public static System.Drawing.RectangleF DetermineProperSize(float physicalHeight, float physicalWidth, float cropX, float cropY, float cropH, float cropW, float currentDPI, bool applyDPI)
		{
            cropX /= currentDPI;
            cropY /= currentDPI;
            cropW /= currentDPI;
            cropH /= currentDPI;
            // When applyDPI is false, the bed sizes are taken as already in the divided unit, and
            // the result stays in that unit.
            if (applyDPI)
            {
                physicalHeight /= currentDPI;
                physicalWidth /= currentDPI;
            }
            // Only the X message appears when both origins are invalid. An origin exactly at the
            // bed edge passes and gives a zero extent. Callers detect failure through
            // RectangleF.Empty.
            if (cropX > physicalWidth)
            {
                System.Windows.Forms.MessageBox.Show("Invalid CROP_ORIGIN_X for the ScanDocType configured, this value is larger than the width of the scanner bed", "Invalid Configuration", System.Windows.Forms.MessageBoxButtons.OK);
                return System.Drawing.RectangleF.Empty;
            }
            else if (cropY > physicalHeight)
            {
                System.Windows.Forms.MessageBox.Show("Invalid CROP_ORIGIN_Y for the ScanDocType configured, this value is larger than the height of the scanner bed", "Invalid Configuration", System.Windows.Forms.MessageBoxButtons.OK);
                return System.Drawing.RectangleF.Empty;
            }
            //if we are trying to scan past the physical height - decrement to the max allowed size.
            if (cropH + cropY > physicalHeight || cropH == 0)
            { cropH = physicalHeight - cropY; }
            if (cropW + cropX > physicalWidth || cropW == 0)
            { cropW = physicalWidth - cropX; }
            if (applyDPI)
                return new System.Drawing.RectangleF(cropX * currentDPI, cropY * currentDPI, cropW * currentDPI, cropH * currentDPI);
            else
              return new System.Drawing.RectangleF(cropX, cropY, cropW, cropH);
                

		}
	}
}
