/*
 * Fills the main grid, dataGridView1, with left and right lane data from pd.td and builds each
 * lane's *100 lists as it goes. pd.left and pd.right pick the lanes, and a negative index means
 * that lane is absent. FillDataGridView sets which columns show, clears the old rows and lists,
 * and then takes one of three paths: keep only every nth pass, keep every pass of both lanes, or
 * keep every pass of one lane. It moves progressBar1 as it works and ends by calling GraphData.
 * fillInReport runs that fill, then copies the grid's column visibility and one row per 1000
 * passes into dataGridView4, and looks for a row against the values in txBxStripInfPtL and
 * txBxStripInfPtR. FillSpecificationBoxes copies values from a results grid, at the pass given in
 * txBxSpec, into one lane's Mid, Max and Avg boxes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Threading.Tasks;


namespace AlneRel
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Writes index i of each present lane into the grid's last row, so the caller must add
		/// that row first, as the both-lane path in FillDataGridView does. A lane is written only
		/// if it exists and still has a pass at i, so a shorter lane leaves its side of the row
		/// blank. The difference cell is filled only when both lanes were written. It uses adjusted
		/// depths when ckBxForceIncreasingData is checked and raw depths otherwise; e.g. 3.5 and
		/// 2.25 give "1.25".
		/// </summary>
		private void AddDataDGV(int i){
			int lanes = 0;//row result
			// The target row is always the grid's last row, whatever the value of i.
			int row = dataGridView1.Rows.Count - 1;
			
			if (pd.left >= 0 && i < pd.td[pd.left].pass.Count) {
				lanes++;
				dataGridView1.Rows[row].Cells["colPassL"].Value = pd.td[pd.left].pass[i];
				dataGridView1.Rows[row].Cells["colRutDepthL"].Value = pd.td[pd.left].RutDepth[i];
				dataGridView1.Rows[row].Cells["colAdjRutDepthL"].Value = pd.td[pd.left].adjRutDepth[i];
				// A temperature of -9999 is shown as NA instead of as a number.
				if (pd.td[pd.left].RutTemp[i] == -9999) {
					dataGridView1.Rows[row].Cells["colTempL"].Value = "NA";
				} else {
					dataGridView1.Rows[row].Cells["colTempL"].Value = pd.td[pd.left].RutTemp[i];
				}
			}
			if (pd.right >= 0 && i < pd.td[pd.right].pass.Count) {
				lanes++;
				dataGridView1.Rows[row].Cells["colPassR"].Value = pd.td[pd.right].pass[i];
				dataGridView1.Rows[row].Cells["colRutDepthR"].Value = pd.td[pd.right].RutDepth[i];
				dataGridView1.Rows[row].Cells["colAdjRutDepthR"].Value = pd.td[pd.right].adjRutDepth[i];
				if (pd.td[pd.right].RutTemp[i] == -9999) {
					dataGridView1.Rows[row].Cells["colTempR"].Value = "NA";
				} else {
					dataGridView1.Rows[row].Cells["colTempR"].Value = pd.td[pd.right].RutTemp[i];
				}
			}
			if (lanes == 2) {
				if (ckBxForceIncreasingData.Checked) {
					dataGridView1.Rows[row].Cells["colDiff"].Value = Math.Abs(pd.td[pd.right].adjRutDepth[i] - pd.td[pd.left].adjRutDepth[i]).ToString("0.00");
				} else {
					dataGridView1.Rows[row].Cells["colDiff"].Value = Math.Abs(pd.td[pd.right].RutDepth[i] - pd.td[pd.left].RutDepth[i]).ToString("0.00");
				}
			}
		}

		/// <summary>
		/// Maps the selected entry of cmBxNthPass to a pass step. Indexes 1 to 7 give 10, 20, 50,
		/// 100, 500, 1000 and 5000. Index 0, no selection (-1) or any other index gives 1, which
		/// FillDataGridView treats as keeping every pass.
		/// </summary>
		private int GetComboBoxValue(){
			int n = 1;
			switch(cmBxNthPass.SelectedIndex){
				case 1: n = 10;
					break;
				case 2: n = 20;
					break;
				case 3: n = 50;
					break;
				case 4: n = 100;
					break;
				case 5: n = 500;
					break;
				case 6: n = 1000;
					break;
				case 7: n = 5000;
					break;
				default: n = 1;
					break;
			}
			return n;
		}

		/// <summary>
		/// pbEnd is the progress bar value this fill moves toward, or 0 to leave the bar where it
		/// is.
		/// </summary>
		private void FillDataGridView(int pbEnd){
			int rowCount = 0;
			int totalRows = 0;
			int n;
			// The row loops use only half the distance to pbEnd; e.g. a Value of 20 and a pbEnd of
			// 80 give a pbCount of 30, so the bar ends just under 50.
			int pbCount = (pbEnd - progressBar1.Value) / 2;
			// The bar moves on from where the caller left it.
			int pbStart = progressBar1.Value;
			// Running maxima start at the lowest double so that the first depth always becomes the
			// maximum.
			double maxLeft = double.MinValue;
			double maxRight = double.MinValue;

			n = GetComboBoxValue();

			// In forced-increasing mode only the adjusted depth columns are shown, and in the
			// other mode only the raw ones, in each case for the lanes that exist.
			if(ckBxForceIncreasingData.Checked){
				dataGridView1.Columns[colRutDepthR.Name].Visible = false;
				dataGridView1.Columns[colRutDepthL.Name].Visible = false;

				if(pd.right > -1){
					dataGridView1.Columns[colAdjRutDepthR.Name].Visible = true;
				}
				if(pd.left > -1){
					dataGridView1.Columns[colAdjRutDepthL.Name].Visible = true;
				}
			}
			else{
				if(pd.right > -1){
					dataGridView1.Columns[colRutDepthR.Name].Visible = true;
				}
				if(pd.left > -1){
					dataGridView1.Columns[colRutDepthL.Name].Visible = true;
				}
				dataGridView1.Columns[colAdjRutDepthR.Name].Visible = dataGridView1.Columns[colAdjRutDepthL.Name].Visible = false;
			}
			// rowCount counts the present lanes here and is reused below as a grid row index. Each
			// present lane's *100 lists are cleared, so every fill rebuilds them instead of
			// appending to the last ones.
			if(pd.left > -1){
				rowCount++;
				pd.td[pd.left].pass100.Clear();
				pd.td[pd.left].RutDepth100.Clear();
				pd.td[pd.left].adjRutDepth100.Clear();
				pd.td[pd.left].RutTemp100.Clear();
			}
			if(pd.right > -1){
				rowCount++;
				pd.td[pd.right].pass100.Clear();
				pd.td[pd.right].RutDepth100.Clear();
				pd.td[pd.right].adjRutDepth100.Clear();
				pd.td[pd.right].RutTemp100.Clear();
			}
			if(rowCount == 2){
				dataGridView1.Columns[colDiff.Name].Visible = true;
			}
			else{
				dataGridView1.Columns[colDiff.Name].Visible = false;
			}
			// The old rows are removed and the form is repainted before the loops add new rows.
			dataGridView1.Rows.Clear();
			this.Refresh();
			// totalRows is the longer lane's pass count, so the loops reach every index of both
			// lanes.
			if(pd.left >= 0){
				totalRows = pd.td[pd.left].pass.Count;
			}
			if(pd.right >= 0 && pd.td[pd.right].pass.Count > totalRows){
				totalRows = pd.td[pd.right].pass.Count;
			}

			// Thinned path: only passes whose value is an exact multiple of n are kept; e.g. with
			// n = 50, passes 50 and 100 are shown and pass 75 is not.
			if (GetComboBoxValue() > 1){
				rowCount = 0;
				//for larger sets of data we need to not add more rows that necessary
				for (int i = 0; i < totalRows; i++) {
					if (pbEnd != 0){
						// The float math keeps the ratio fractional; integer division would hold
						// the bar at pbStart until the loop ends.
						progressBar1.Value = pbStart + (int)(((float)i / (float)totalRows) * (pbCount));
					}
					progressBar1.Refresh();
					// result records whether the left lane opened a row at this index, so that the
					// right lane writes into that same row instead of adding another.
					int result = 0;//pass number allows for half row in dgv
					if (pd.left >= 0 && i < pd.td[pd.left].pass.Count) {
						double val = pd.td[pd.left].pass[i]; 
						if (val % n == 0) {
							AddDataList(i, pd.left, ref maxLeft);
						}
						if (val % n == 0) {
							result = 1;
							dataGridView1.Rows.Add();
							rowCount = dataGridView1.Rows.Count - 1;

							dataGridView1.Rows[rowCount].Cells[colPassL.Name].Value = pd.td[pd.left].pass[i];
							dataGridView1.Rows[rowCount].Cells[colRutDepthL.Name].Value = pd.td[pd.left].RutDepth[i];
							dataGridView1.Rows[rowCount].Cells[colAdjRutDepthL.Name].Value = pd.td[pd.left].adjRutDepth[i];
							if (pd.td[pd.left].RutTemp[i] == -9999) {
								dataGridView1.Rows[rowCount].Cells[colTempL.Name].Value = "NA";
							} else {
								dataGridView1.Rows[rowCount].Cells[colTempL.Name].Value = pd.td[pd.left].RutTemp[i];
							}
						}
					}
					if (pd.right >= 0 && i < pd.td[pd.right].pass.Count) {
						double val = pd.td[pd.right].pass[i];
						if (val % n == 0) {
							AddDataList(i, pd.right, ref maxRight);
						}
						if (val % n == 0) {
							if (result == 0) {
								dataGridView1.Rows.Add();
								rowCount = dataGridView1.Rows.Count - 1;
							}
							// If only the right lane's pass is a multiple of n, it gets a row of
							// its own, with the left side blank and no difference.
							dataGridView1.Rows[rowCount].Cells[colPassR.Name].Value = pd.td[pd.right].pass[i];
							dataGridView1.Rows[rowCount].Cells[colRutDepthR.Name].Value = pd.td[pd.right].RutDepth[i];
							dataGridView1.Rows[rowCount].Cells[colAdjRutDepthR.Name].Value = pd.td[pd.right].adjRutDepth[i];
							if (pd.td[pd.right].RutTemp[i] == -9999) {
								dataGridView1.Rows[rowCount].Cells[colTempR.Name].Value = "NA";
							} else {
								dataGridView1.Rows[rowCount].Cells[colTempR.Name].Value = pd.td[pd.right].RutTemp[i];
							}
							if (result == 1) {
								//two rows so calculate outside row
								if (ckBxForceIncreasingData.Checked) {
									dataGridView1.Rows[rowCount].Cells[colDiff.Name].Value = Math.Abs(pd.td[pd.right].adjRutDepth[i] - pd.td[pd.left].adjRutDepth[i]).ToString("0.00");
								} else {
									dataGridView1.Rows[rowCount].Cells[colDiff.Name].Value = Math.Abs(pd.td[pd.right].RutDepth[i] - pd.td[pd.left].RutDepth[i]).ToString("0.00");
								}
							}
						}
					}
				}
			} else if(pd.left > -1 && pd.right > -1){
				// Every-pass path with both lanes: each index gets one new row, which AddDataDGV
				// then fills.
				rowCount = 0;
				//we have 2 lanes of data that need to be processed,
				for(int i = 0; i < totalRows; i++){
					if (pbEnd != 0){
						progressBar1.Value = pbStart + (int)(((float)i / (float)totalRows) * (pbCount));
					}
					progressBar1.Refresh();

					AddDataList(i, pd.left, ref maxLeft);
					AddDataList(i, pd.right, ref maxRight);
					dataGridView1.Rows.Add();
					AddDataDGV(i);
				}
			} else {
				//only one lane of data
				if (totalRows == 0){return;}
				// All rows are made up front so the fill below can write by index into rows that
				// exist.
				dataGridView1.Rows.Add(totalRows);

				// Single-lane path, working on pd.td[0]: it refills the *100 lists and turns
				// adjRutDepth into the running maximum of RutDepth. For example, depths 1.0, 1.6
				// and 1.2 become 1.0, 1.6 and 1.6, so the adjusted column never goes down.
				for (int i = 0; i < totalRows; i++) {
					if (pbEnd != 0){
						progressBar1.Value = pbStart + (int)(((float)i / (float)totalRows) * (pbCount));
					}
					progressBar1.Refresh();
					pd.td[0].pass100.Add(pd.td[0].pass[i]);
					pd.td[0].RutDepth100.Add(pd.td[0].RutDepth[i]);
					if (maxLeft < pd.td[0].RutDepth[i]) {
						maxLeft = pd.td[0].RutDepth[i];
					}
					pd.td[0].adjRutDepth100.Add(maxLeft);
					// adjRutDepth is overwritten in place, so both the grid fill below and any
					// later read of adjRutDepth see the running maximum.
					pd.td[0].adjRutDepth[i] = maxLeft;
					pd.td[0].RutTemp100.Add(pd.td[0].RutTemp[i]);
				}
				// The grid is the form's control, so its cells are written on the form's thread.
				for (int i = 0; i < totalRows; i++) {
					// The left lane is written if it exists; otherwise the right lane's columns
					// are filled.
					if (pd.left >= 0) {							
						dataGridView1.Rows[i].Cells[colPassL.Name].Value = pd.td[pd.left].pass[i];
						dataGridView1.Rows[i].Cells[colRutDepthL.Name].Value = pd.td[pd.left].RutDepth[i];
						dataGridView1.Rows[i].Cells[colAdjRutDepthL.Name].Value = pd.td[pd.left].adjRutDepth[i];
						if (pd.td[pd.left].RutTemp[i] == -9999) {
							dataGridView1.Rows[i].Cells[colTempL.Name].Value = "NA";
						} else {
							dataGridView1.Rows[i].Cells[colTempL.Name].Value = pd.td[pd.left].RutTemp[i];
						}
					} else if (pd.right >= 0) {
						dataGridView1.Rows[i].Cells[colPassR.Name].Value = pd.td[pd.right].pass[i];
						dataGridView1.Rows[i].Cells[colRutDepthR.Name].Value = pd.td[pd.right].RutDepth[i];
						dataGridView1.Rows[i].Cells[colAdjRutDepthR.Name].Value = pd.td[pd.right].adjRutDepth[i];
						if (pd.td[pd.right].RutTemp[i] == -9999) {
							dataGridView1.Rows[i].Cells[colTempR.Name].Value = "NA";
						} else {
							dataGridView1.Rows[i].Cells[colTempR.Name].Value = pd.td[pd.right].RutTemp[i];
						}
					}
				}
			}
			// Every path reaches this call except the single-lane case with no passes, which
			// returns before adding any row.
			GraphData();
		}

		/// <summary>
		/// Rebuilds the main grid through FillDataGridView, then sets up dataGridView4 and the
		/// per-lane display boxes from that grid's result.
		/// </summary>
		private void fillInReport(int pbEnd){
			FillDataGridView(pbEnd);

			//here we will show all of our passes for both lanes if the data has multiple lanes

			if(dataGridView1.Columns[colPassL.Name].Visible){
				dataGridView4.Columns["d4lp"].Visible = true;
			}
			else{
				dataGridView4.Columns["d4lp"].Visible = false;
			}
			
			if(dataGridView1.Columns[colRutDepthL.Name].Visible){
				dataGridView4.Columns["d4lrd"].Visible = true;
			}
			else{
				dataGridView4.Columns["d4lrd"].Visible = false;
			}
			
			if(dataGridView1.Columns[colAdjRutDepthL.Name].Visible){
				dataGridView4.Columns["d4lird"].Visible = true;
			}
			else{
				dataGridView4.Columns["d4lird"].Visible = false;
			}
			
			if(dataGridView1.Columns[colTempL.Name].Visible){
				dataGridView4.Columns["d4lt"].Visible = true;
			}
			else{
				dataGridView4.Columns["d4lt"].Visible = false;
			}
			
			if(dataGridView1.Columns[colPassR.Name].Visible){
				dataGridView4.Columns["d4rp"].Visible = true;
			}
			else{
				dataGridView4.Columns["d4rp"].Visible = false;
			}
			
			if(dataGridView1.Columns[colRutDepthR.Name].Visible){
				dataGridView4.Columns["d4rrd"].Visible = true;
			}
			else{
				dataGridView4.Columns["d4rrd"].Visible = false;
			}
			
			if(dataGridView1.Columns[colAdjRutDepthR.Name].Visible){
				dataGridView4.Columns["d4rird"].Visible = true;
			}
			else{
				dataGridView4.Columns["d4rird"].Visible = false;
			}
			
			if(dataGridView1.Columns[colTempR.Name].Visible){
				dataGridView4.Columns["d4rt"].Visible = true;
			}
			else{
				dataGridView4.Columns["d4rt"].Visible = false;
			}
			
			// The difference column needs both lanes.
			if(pd.right < 0 || pd.left < 0){
				dataGridView4.Columns["d4dif"].Visible = false;
			} else {
				dataGridView4.Columns["d4dif"].Visible = true;
			}
			double lsip;
			double rsip;
			int sipRow;
			int rightSipRow;
			int passNumber;
			int nextThousand;

			//  change the constant display options here.
			if(txBxRutLimitL.Visible){
				txBxWheelDiamL.Visible = txBxWheelWeightL.Visible = txBxWheelWidthL.Visible = txBxMidL.Visible = txBxMaxL.Visible = txBxAvgL.Visible = label48.Visible = txBxRutLimitL1.Visible = txBxLeftTarget1.Visible = txBxFinRutL1.Visible = txBxTotPassesL1.Visible = 
					txBxPassesToFailL1.Visible = txBxRutDepthPfL1.Visible = txBxCreapyL1.Visible = txBxStrSlopeL1.Visible = txBxStripInfPtL1.Visible =  true;
			}else{
				txBxWheelDiamL.Visible = txBxWheelWeightL.Visible = txBxWheelWidthL.Visible = txBxMidL.Visible = txBxMaxL.Visible = txBxAvgL.Visible = label48.Visible = txBxRutLimitL1.Visible = txBxLeftTarget1.Visible = txBxFinRutL1.Visible = txBxTotPassesL1.Visible = 
					txBxPassesToFailL1.Visible = txBxRutDepthPfL1.Visible = txBxCreapyL1.Visible = txBxStrSlopeL1.Visible = txBxStripInfPtL1.Visible =  false;
			}
			if(txBxRutLimitR.Visible){
				txBxWheelDiamR.Visible = txBxWheelWeightR.Visible = txBxWheelWidthR.Visible = txBxMidR.Visible = txBxMaxR.Visible = txBxAvgR.Visible = label46.Visible = txBxRutLimitR1.Visible = txBxRightTarget1.Visible = txBxFinRutR1.Visible = txBxTotPassesR1.Visible = 
					txBxPassesToFailR1.Visible = txBxRutDepthPfR1.Visible = txBxCreapyR1.Visible = txBxStrSlopeR1.Visible = txBxStripInfPtR1.Visible =  true;
			}else{
				txBxWheelDiamR.Visible = txBxWheelWeightR.Visible = txBxWheelWidthR.Visible = txBxMidR.Visible = txBxMaxR.Visible = txBxAvgR.Visible = label46.Visible = txBxRutLimitR1.Visible = txBxRightTarget1.Visible = txBxFinRutR1.Visible = txBxTotPassesR1.Visible = 
					txBxPassesToFailR1.Visible = txBxRutDepthPfR1.Visible = txBxCreapyR1.Visible = txBxStrSlopeR1.Visible = txBxStripInfPtR1.Visible =  false;
			}
			tryParseDouble(txBxStripInfPtL.Text, out lsip);
			tryParseDouble(txBxStripInfPtR.Text, out rsip);
			// int.MinValue marks that no row has been found yet for that lane.
			sipRow = int.MinValue;
			rightSipRow = int.MinValue;
			try{
				// Looks for the first row whose pass value is greater than the parsed box value.
				// Pass cells are unboxed directly as double, so an empty cell or a value of
				// another type throws, and the catch below handles it.
				if(txBxStripInfPtL.Visible && txBxStripInfPtR.Visible){
					tryParseDouble(txBxStripInfPtL.Text, out lsip);
					tryParseDouble(txBxStripInfPtR.Text, out rsip);
					for(int i = 0; i < dataGridView1.Rows.Count; i++){
						if(sipRow == int.MinValue && (double)dataGridView1.Rows[i].Cells[colPassL.Name].Value > lsip){
							sipRow = i;
							// With both lanes, the loop stops only once both lanes have a row.
							if(rightSipRow != int.MinValue){break;}
						}
						if(rightSipRow == int.MinValue && (double)dataGridView1.Rows[i].Cells[colPassR.Name].Value > rsip){
							rightSipRow = i;
							if(sipRow != int.MinValue){break;}
						}
					}
					// With both lanes, the later of the two crossing rows is kept in sipRow so
					// the offset below applies to both lanes.
					if(rightSipRow > sipRow){
						sipRow = rightSipRow;
					}
				} else if(txBxStripInfPtL.Visible){
					tryParseDouble(txBxStripInfPtL.Text, out lsip);
					for(int i = 0; i < dataGridView1.Rows.Count; i++){
						if((double)dataGridView1.Rows[i].Cells[colPassL.Name].Value > lsip){
							sipRow = i;
							break;
						}
					}
				} else {
					tryParseDouble(txBxStripInfPtR.Text, out rsip);
					for(int i = 0; i < dataGridView1.Rows.Count; i++){
						if((double)dataGridView1.Rows[i].Cells[colPassR.Name].Value > rsip){
							// The right-lane result is also stored in sipRow, since only sipRow
							// feeds the offset below.
							sipRow = i;
							break;
						}
					}
				}
			}
			catch{
				// On any failure during the scan, the grid's row count is used as the row.
				sipRow = dataGridView1.Rows.Count;
			}
			// The row found is moved back by 19 rows and clamped at zero; e.g. row 25 gives 6, and
			// row 10 gives 0.
			sipRow -= 19;
			if(sipRow < 0){ sipRow = 0;}
			
			// For example, shown passes 500, 1000, 1500, 3200 and 3300 copy the rows for 1000,
			// 3200 and 3300, and nextThousand ends at 4000.
			nextThousand = 1000;

			int row4 = 0;
			for(int i = 0; i < dataGridView1.Rows.Count; i++){
				// dataGridView4 keeps the rows it already has, and copying stops once all of them
				// are filled.
				if(row4 >= dataGridView4.Rows.Count){break;}
				// The pass number comes from the left lane if that cell has a value, otherwise
				// from the right lane. Text that does not parse as an int leaves passNumber at 0,
				// so that row is not copied.
				if(dataGridView1.Rows[i].Cells[colPassL.Name].Value != null){
					int.TryParse(dataGridView1.Rows[i].Cells[colPassL.Name].Value.ToString(), out passNumber);
				}else{
					int.TryParse(dataGridView1.Rows[i].Cells[colPassR.Name].Value.ToString(), out passNumber);
				}
				// Copies the first shown row at or past each multiple of 1000 passes into the
				// summary grid. nextThousand only moves up by 1000 per copy, so a gap of several
				// thousand passes is filled over several later rows, not skipped.
				if(passNumber >= nextThousand){
					dataGridView4.Rows[row4].Cells["d4lp"].Value = dataGridView1.Rows[i].Cells[colPassL.Name].Value;
					dataGridView4.Rows[row4].Cells["d4lrd"].Value = dataGridView1.Rows[i].Cells[colRutDepthL.Name].Value;
					dataGridView4.Rows[row4].Cells["d4lird"].Value = dataGridView1.Rows[i].Cells[colAdjRutDepthL.Name].Value;
					dataGridView4.Rows[row4].Cells["d4lt"].Value = dataGridView1.Rows[i].Cells[colTempL.Name].Value;
					dataGridView4.Rows[row4].Cells["d4rp"].Value = dataGridView1.Rows[i].Cells[colPassR.Name].Value;
					dataGridView4.Rows[row4].Cells["d4rrd"].Value = dataGridView1.Rows[i].Cells[colRutDepthR.Name].Value;
					dataGridView4.Rows[row4].Cells["d4rird"].Value = dataGridView1.Rows[i].Cells[colAdjRutDepthR.Name].Value;
					dataGridView4.Rows[row4].Cells["d4rt"].Value = dataGridView1.Rows[i].Cells[colTempR.Name].Value;
					dataGridView4.Rows[row4].Cells["d4dif"].Value = dataGridView1.Rows[i].Cells[colDiff.Name].Value;
					row4++;
					nextThousand += 1000;
				}
			}
			this.Refresh();
		}

		/// <summary>
		/// Finds the first row of dv whose pass in column 0 is at or past the pass in txBxSpec. It
		/// copies that row's middle, second-to-last and last values into the left or right lane's
		/// Mid, Max and Avg boxes. Row 0 is skipped in the scan, and its cell count is used as the
		/// column count for every row. If txBxSpec does not parse, the pass is 0 and the first
		/// scanned row matches. If no row reaches the pass, the boxes keep their old text.
		/// </summary>
		private void FillSpecificationBoxes(ref DataGridView dv, bool left){
			int middleColumn;
			int pass;
			int specPass;
			int.TryParse(txBxSpec.Text, out specPass);
			dv.Visible = true;
			for (int j = 1; j < dv.Rows.Count; j++) {
				int.TryParse(dv.Rows[j].Cells[0].Value.ToString(), out pass);
				if (pass >= specPass) {
					// For example, 11 cells give (11 - 5) / 2 + 2 = 5, and with 10 cells integer
					// division gives 4.
					middleColumn = ((dv.Rows[0].Cells.Count - 5) / 2) + 2;
					double middle;
					tryParseDouble(dv.Rows[j].Cells[middleColumn].Value.ToString(), out middle);//to check if last one is less
					if (left) {
						txBxMidL.Text = middle.ToString("0.00");
						txBxMaxL.Text = dv.Rows[j].Cells[dv.Rows[0].Cells.Count - 2].Value.ToString();
						txBxAvgL.Text = dv.Rows[j].Cells[dv.Rows[0].Cells.Count - 1].Value.ToString();
					} else {
						txBxMidR.Text = middle.ToString("0.00");
						txBxMaxR.Text = dv.Rows[j].Cells[dv.Rows[0].Cells.Count - 2].Value.ToString();
						txBxAvgR.Text = dv.Rows[j].Cells[dv.Rows[0].Cells.Count - 1].Value.ToString();
					}
					// The matched row's pass cell is highlighted, and the method returns, so only
					// the first matching row is used.
					dv.Rows[j].Cells[0].Style.BackColor = System.Drawing.Color.LightGreen;
					return;
				}
			}
		}
	}
}
