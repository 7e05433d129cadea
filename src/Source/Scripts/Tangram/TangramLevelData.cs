/*
 * Serializable data model for Tangram levels. A chapter list holds chapters, each chapter holds
 * levels, and each level holds pieces described by vertices and an index array. Unity's serializer
 * stores only public fields and fields marked SerializeField. The other fields here, such as max
 * cells, concavity, the out-rectangle mesh, cell counts and area, are runtime values that come
 * back at their defaults after loading. Getters hand out the stored list or array itself, and
 * setters keep the caller's reference. Changes made through either side are therefore seen by
 * every holder of that object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using com.ootii.Messages;

[Serializable]
public class TangramChapterData
{
    [SerializeField] private int chapterIndex;
    [SerializeField] private List<LevelData> levels;

    public List<LevelData> getLevels()
    {
        return levels;
    }

    public void setLevels(List<LevelData> levels)
    {
        this.levels = levels;
    }
    
    public int getChapterIndex()
    {
        return chapterIndex;
    }

    public void setChapterIndex(int chapterIndex)
    {
        this.chapterIndex = chapterIndex;
    }
}

[Serializable]
public class TChapters
{
    [SerializeField] private List<TangramChapterData> chapters;

    /// <summary>
    /// Returns the whole chapter list, not a single chapter, despite the singular name.
    /// </summary>
    public List<TangramChapterData> getChapter()
    {
        return chapters;
    }

    public void setChapter(List<TangramChapterData> chapters)
    {
        this.chapters = chapters;
    }
}

[Serializable]
public class LevelData
{
    [SerializeField] public List<TangramPieceData> pieces;
    /// <summary>
    /// Not serialized, because it is private without SerializeField, so it reads 0 after loading
    /// until setMaxCells is called.
    /// </summary>
    private int maxCells;

    public List<TangramPieceData> getPieces()
    {
        return pieces;
    }

    public void setPieces(List<TangramPieceData> pieces)
    {
        this.pieces = pieces;
    }

    public int getMaxCells()
    {
        return maxCells;
    }

    public void setMaxCells(int maxCells)
    {
        this.maxCells = maxCells;
    }
}

[Serializable]
public class TangramPieceData
{
    /// <summary>
    /// Serialized, but null on a new instance until setTriangles is called or data is loaded.
    /// </summary>
    [SerializeField] private int[] triangles;
    /// <summary>
    /// This and the following fields without SerializeField are runtime-only: false, 0, null or
    /// empty after loading.
    /// </summary>
    private bool isConcave;
    private int concaveIndex;
    [SerializeField] private int centerIndex;
    private int[] outRectangletriangles;
    private int horCells;
    private int verCells;
    private float area;
    /// <summary>
    /// Starts as an empty list, so getVertexs on a fresh instance returns a list rather than null
    /// unless setVertexs is given null.
    /// </summary>
    [SerializeField] private List<Vector3> vertexs = new List<Vector3>();
    private List<Vector3> outRectangleVertexs = new List<Vector3>();

    public List<Vector3> getVertexs()
    {
        return vertexs;
    }

    public void setVertexs(List<Vector3> vertexs)
    {
        this.vertexs = vertexs;
    }

    public int[] getTriangles()
    {
        return triangles;
    }

    public void setTriangles(int[] triangles)
    {
        this.triangles = triangles;
    }

    public List<Vector3> getOutRectangleVertexs()
    {
        return outRectangleVertexs;
    }

    public void setOutRectangleVertexs(List<Vector3> outRectangleVertexs)
    {
        this.outRectangleVertexs = outRectangleVertexs;
    }

    public int[] getOutRectangleTriangles()
    {
        return outRectangletriangles;
    }

    public void setOutRectangleTriangles(int[] outRectangletriangles)
    {
        this.outRectangletriangles = outRectangletriangles;
    }

    public bool isConcavePolygon()
    {
        return isConcave;
    }

    public void setConcavePolygon(bool isConcavePolygon)
    {
        this.isConcave = isConcavePolygon;
    }

    public int getConcaveIndex()
    {
        return concaveIndex;
    }

    public void setConcaveIndex(int index)
    {
        this.concaveIndex = index;
    }

    public int getCenterIndex()
    {
        return centerIndex;
    }

    public void setCenterIndex(int index)
    {
        centerIndex = index;
    }

    public int getHorCells()
    {
        return horCells;
    }

    public void setHorCells(int horCells)
    {
        this.horCells = horCells;
    }

    public int getVerCells()
    {
        return verCells;
    }

    public void setVerCells(int verCells)
    {
        this.verCells = verCells;
    }

    public float getArea()
    {
        return area;
    }

    public void setArea(float area)
    {
        this.area = area;
    }
}
