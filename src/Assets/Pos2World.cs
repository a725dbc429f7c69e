/*
 * Converts board indices into indices on a grid padded by one cell, and picks the draw order for
 * right-half cells.
 */
using UnityEngine;

public class Pos2World{
	public static int Pos2Fixpos(int pos){return (pos/BoardTool.tableNCol+1)*(BoardTool.tableNCol+2)+(pos%BoardTool.tableNCol+1);}
	public static int SortOrder(int pcePos){
		return pcePos%BoardTool.tableNCol>=BoardTool.tableNCol/2?pcePos^7:pcePos;
	}
}
