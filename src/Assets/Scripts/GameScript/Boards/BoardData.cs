/*
 * Builds, from a flat board array, a map from each matching tile id to the cell indices holding
 * it, then lists every same-id cell pair that BoardTool.isPossibleDel accepts. Init sets
 * boardTool, which UpdateDic and the pairing steps depend on, so Init must run first. Init also
 * records per-id counts, a copy of the starting board, and empty usedMoves and deletedPce.
 * UpdateDic later rebuilds only ChessDic, sortedKeys, valueLength and moveSets from a changed
 * board. The starting snapshot stays untouched.
 */
using System.Collections.Generic;

public class BoardData
{
    BoardTool boardTool;

    /// <summary>
    /// Key is a tile id and value lists the board cell indices, stored as short, that hold it, in
    /// ascending cell order.
    /// </summary>
    public Dictionary<short, List<short>> ChessDic;
    /// <summary>
    /// Each entry is a two-element array of cell indices from the same ChessDic list, with the
    /// lower list position first.
    /// </summary>
    public List<int[]> moveSets;
    public HashSet<string> usedMoves;
    public List<int> deletedPce;
    public List<short> sortedKeys;
    public List<short> valueLength;
    /// <summary>
    /// Copy of the board passed to Init; later changes to the caller's array do not reach it.
    /// </summary>
    public int[] initTablePceData;
    /// <summary>
    /// Filled from the parallel lists sortedKeys and valueLength, pairing the entries at the same
    /// position.
    /// </summary>
    public Dictionary<short, short> initPceCount;

    public void Init(BoardTool bInstance, int[] tableData)
    {
        boardTool = bInstance;
        //将表格根据象形数据建立MAP,命名为ChessDic
        ChessDic = new Dictionary<short, List<short>>();
        // Reads exactly tableNRow * tableNCol cells, so tableData must be at least that long;
        // cells failing all three BoardTool checks are left out of the map.
        for (short i = 0; i < BoardTool.tableNRow * BoardTool.tableNCol; i++)
        {
            if (boardTool.isMajon(tableData[i]) || boardTool.IsIdBomb(tableData[i]) || boardTool.IsIdFire(tableData[i]))
            {
                if (!ChessDic.ContainsKey((short)tableData[i]))
                {
                    ChessDic.Add((short)tableData[i], new List<short>(new short[] { i }));
                }
                else
                {
                    ChessDic[(short)tableData[i]].Add(i);
                }
            }
        }
        //以下将44转成49
        if (ChessDic.ContainsKey(49))
        {
            // After this merge, the pairing loop below treats former 44 cells and 49 cells as one
            // list, so mixed pairs get checked too.
            for (int i = 0; i < ChessDic[44].Count; i++)
            {
                ChessDic[49].Add(ChessDic[44][i]);
            }
            ChessDic.Remove(44);
        }

        moveSets = new List<int[]>();
        sortedKeys = new List<short>();
        valueLength = new List<short>();
        // Both lists are recreated right before this call, so SortDictionary fills fresh lists
        // rather than appending to old ones.
        boardTool.SortDictionary(ref sortedKeys, ref valueLength);
        //依照之前排序的key值归档
        for (short i = 0; i < ChessDic.Count; i++)
        {
            //依照key值里面的value归档
            for (short j = 0; j < ChessDic[sortedKeys[i]].Count - 1; j++)
            {
                // Visits each unordered pair once; for a list of cells [a, b, c] it checks (a,b),
                // (a,c) and (b,c), and a one-cell list gives no pairs.
                for (short k = (short)(j + 1); k < ChessDic[sortedKeys[i]].Count; k++)
                {
                    if (boardTool.isPossibleDel(ChessDic[sortedKeys[i]][j], ChessDic[sortedKeys[i]][k]))
                    {
                        moveSets.Add(new int[] { ChessDic[sortedKeys[i]][j], ChessDic[sortedKeys[i]][k] });
                    }
                }
            }
        }
        //每个象形有几个
        initPceCount = new Dictionary<short, short>();
        // Relies on sortedKeys and valueLength having at least ChessDic.Count entries; Add throws
        // if sortedKeys repeats a key.
        for (int i = 0; i < ChessDic.Count; i++)
        {
            initPceCount.Add(sortedKeys[i], valueLength[i]);
        }
        // 整个表格存成INIT数据
        initTablePceData = new int[tableData.Length];
        System.Array.Copy(tableData, initTablePceData, tableData.Length);
        // Only Init clears these; UpdateDic keeps whatever they hold across board changes.
        usedMoves = new HashSet<string>();
        deletedPce = new List<int>();
    }

    /// <summary>
    /// Clears the target first, then gives each key a new list with the same values, so editing a
    /// target list leaves the source list unchanged.
    /// </summary>
    public void CopyDic(Dictionary<short, List<short>> targetDic, Dictionary<short, List<short>> sourceDic)
    {
        targetDic.Clear();
        foreach (KeyValuePair<short, List<short>> item in sourceDic)
        {
            targetDic.Add(item.Key, new List<short>(item.Value)); 
        }
    }

    /// <summary>
    /// 动盘面
    /// </summary>
    public void UpdateDic(int[] tableData)
    {
        //将表格根据象形数据建立MAP,命名为ChessDic
        ChessDic = new Dictionary<short, List<short>>();
        // Repeats Init's map, merge and pairing steps, but leaves initPceCount, initTablePceData,
        // usedMoves and deletedPce as they were.
        for (short i = 0; i < BoardTool.tableNRow * BoardTool.tableNCol; i++)
        {
            if (boardTool.isMajon(tableData[i]) || boardTool.IsIdBomb(tableData[i]) || boardTool.IsIdFire(tableData[i]))
            {
                if (!ChessDic.ContainsKey((short)tableData[i]))
                {
                    ChessDic.Add((short)tableData[i], new List<short>(new short[] { i }));
                }
                else
                {
                    ChessDic[(short)tableData[i]].Add(i);
                }
            }
        }
        //以下将44转成49
        if (ChessDic.ContainsKey(49))
        {
            for (int i = 0; i < ChessDic[44].Count; i++)
            {
                ChessDic[49].Add(ChessDic[44][i]);
            }
            ChessDic.Remove(44);
        }

        moveSets = new List<int[]>();
        sortedKeys = new List<short>();
        valueLength = new List<short>();
        boardTool.SortDictionary(ref sortedKeys, ref valueLength);
        //依照之前排序的key值归档
        for (short i = 0; i < ChessDic.Count; i++)
        {
            //依照key值里面的value归档
            for (short j = 0; j < ChessDic[sortedKeys[i]].Count - 1; j++)
            {
                for (short k = (short)(j + 1); k < ChessDic[sortedKeys[i]].Count; k++)
                {
                    if (boardTool.isPossibleDel(ChessDic[sortedKeys[i]][j], ChessDic[sortedKeys[i]][k]))
                    {
                        moveSets.Add(new int[] { ChessDic[sortedKeys[i]][j], ChessDic[sortedKeys[i]][k] });
                    }
                }
            }
        }
    }
}
