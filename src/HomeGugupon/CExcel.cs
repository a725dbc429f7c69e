/*
 * Loads a tab-separated text resource into one flat string array, using the first line's column
 * count as the row width, and reads cells through a cursor. LineChange or LineChangeNext picks a
 * row and resets the column. Each ReadStr or ReadNum then returns the next cell and advances, so
 * reads must follow column order.
 */
using System;
using UnityEngine;
//========================================================================
// Excel into memory read/write 
//========================================================================
public class CExcel {
	/// <summary>
	/// Cell (r, c) sits at index r*len_w + c; with 5 columns, row 2 column 1 is index 11.
	/// </summary>
	string[] buff = null;
	int 	 len_w;
	int		 len_h;
	
	int line_now;
	int idx_col;
	
	public CExcel() {
		line_now = 0;
		idx_col = 0;
	}
	
	public CExcel(string fname) {
		line_now = 0;
		idx_col = 0;
		Load(fname);
	}
	
	~CExcel() {
		buff = null;
	}
	
	public void Load(string fname)
	{
		buff = null;
		string wS;
 		TextAsset wTA = (TextAsset)Resources.Load(fname,typeof(TextAsset));
 		wS = wTA.text;
		wS = wS.Replace("\r",String.Empty);
		string[] wSa = wS.Split('\n');
		
		string[] wSaItem = wSa[0].Split('\t');
		len_w = wSaItem.Length;
		buff = new string[len_w*wSa.Length];
		int wCc=0;
		for(int id=0;id<wSa.Length;id++) {
			string[] wSi = wSa[id].Split('\t');
			int lw = wSi.Length;
			if(lw>0) {
				for(int ii=0;ii<lw;ii++) {
					buff[(id*len_w)+ii] = wSi[ii].Trim();
				}
				wCc++;
			}
		}
		len_h = wCc;
	}

	public int ReadNum(int xline)
	{
		int wNo;
		string wS = buff[(xline*len_w)+idx_col];
		// A cell that is not an integer reads as 0.
		bool wB = int.TryParse(wS,out wNo);
		if(!wB) wNo = 0;
		idx_col++;
		return wNo;
	}
	
	public string ReadStr(int xline)
	{
		string wS = buff[(xline*len_w)+idx_col];
		idx_col++;
		return wS;
	}

	public bool LineChange(int xline)
	{
		line_now = xline;
		idx_col = 0;
		// The row is set even when it is out of range; false only tells the caller to stop
		// reading.
		if(xline>=len_h) return false;
		return true;
	}

	public string ReadStr()
	{
		return ReadStr(line_now);
	}
	
	public int ReadNum()
	{
		return ReadNum(line_now);
	}
	
	public bool LineChangeNext()
	{
		line_now ++;
		return LineChange(line_now);
	}

	public void Debug()
	{
		for(int ii=0;ii<len_h;ii++) {
			string wS = String.Empty;
			for(int wcc=0;wcc<len_w;wcc++) {
				wS += buff[ii*len_w+wcc] + " @";
			}
			NGUIDebug.Log(wS);
		}
	}
}
