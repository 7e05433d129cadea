/*
 * Keeps one on-screen line per color and unordered pair of grid vertices, spawning line renderers
 * from the "UI" pool and recording each one as an InnerConnector. Lookups treat (a, b) and (b, a)
 * as the same line for a color, so one vertex pair can carry a separate line for each color. The
 * integer DrawLine finds the pipe cells under the LevelGenerator singleton whose Vertex matches
 * each end and hands their RectTransforms to the RectTransform overload. Removal clears, disables
 * and despawns the renderer before dropping its record. Start must have run before any draw or
 * remove, because it fetches the pool.
 */
namespace Plumber
{
    using System.Collections.Generic;
    using PathologicalGames;
    using UnityEngine;
    using UnityEngine.UI.Extensions;

    /// <summary>
    /// Ties one drawn line to its color, its two vertex numbers and the connector that keeps the
    /// renderer attached to both ends; Source and Destination keep the order given when drawn, but
    /// every lookup matches them either way round.
    /// </summary>
    public class InnerConnector
    {
        public UILineConnector uiLineConnector;
        public int Source;
        public int Destination;
        public EColor eColor;

        public InnerConnector(EColor _eColor, int _source, int _destination, UILineConnector _uILineConnector)
        {
            this.eColor = _eColor;
            Source = _source;
            Destination = _destination;
            uiLineConnector = _uILineConnector;
        }
    }

    public class DrawLineManager : MonoSingleton<DrawLineManager>
    {
        SpawnPool spawnPool;

        /// <summary>
        /// Every live line: each DrawLine that spawns adds here, and each successful RemoveLine
        /// takes its entry out.
        /// </summary>
        List<InnerConnector> innerConnectors = new List<InnerConnector>();

        private void Start()
        {
            spawnPool = PoolManager.Pools["UI"];
        }

        public InnerConnector DrawLine(EColor _eColor, RectTransform source, RectTransform destination, int sourceV, int destinationV, Color color)
        {
            // Matches an existing line of this color in either direction, so drawing 7->3 after
            // 3->7 finds the first line.
            var innerLine = innerConnectors.Find(s => s.eColor == _eColor && ((s.Source == sourceV && s.Destination == destinationV) || (s.Destination == sourceV && s.Source == destinationV)));
            if (innerLine != null)
            {
                // Here a duplicate yields null, while the integer overload returns the existing
                // line instead.
                return null;
            }

            var trans = spawnPool.Spawn("UILineRender", transform);
            trans.SetParent(transform);

            // Pooled instances can come back with an old position, so the line is put back at its
            // parent's origin.
            trans.GetComponent<RectTransform>().localPosition = Vector3.zero;
            var uiLine = trans.GetComponent<UILineRenderer>();
            uiLine.color = color;
            uiLine.LineThickness = 5;

            var uiLineConnector = trans.GetComponent<UILineConnector>();
            // The connector follows these two transforms, so the line's end points track the two
            // pipe cells.
            uiLineConnector.transforms = new RectTransform[] { source, destination };

            innerLine = new InnerConnector(_eColor, sourceV, destinationV, uiLineConnector);
            innerConnectors.Add(innerLine);
            // Activated only after color, thickness and end points are all set.
            trans.gameObject.SetActive(true);
            return innerLine;
        }


        /// <summary>
        /// True when GetLine finds a line of this color between the two vertices in either order.
        /// </summary>
        bool HasLine(EColor _eColor, int source, int destination)
        {
            return GetLine(_eColor, source, destination) != null;
        }

        InnerConnector GetLine(EColor _eColor, int source, int destination)
        {
            var innerLine = innerConnectors.Find(s => s.eColor == _eColor && ((s.Source == source && s.Destination == destination) || (s.Destination == source && s.Source == destination)));
            return innerLine;
        }


        /// <summary>
        /// Returns the existing line if there is one; otherwise it resolves both vertex numbers to
        /// cell transforms and draws in the color's PipeColor shade.
        /// </summary>
        public InnerConnector DrawLine(EColor _eColor, int source, int destination)
        {
            var innerLine = GetLine(_eColor, source, destination);
            if (innerLine != null)
            {
                return innerLine;
            }

            // The cells are searched again on every call, so the lookup reflects the level as it
            // is now.
            var EmptyPipeComponents = MonoSingleton<LevelGenerator>.Instance.transform.GetComponentsInChildren<EmptyPipeComponent>();
            var listEmptyPipeComponent = new List<EmptyPipeComponent>();
            listEmptyPipeComponent.AddRange(EmptyPipeComponents);

            EmptyPipeComponent emptyPipeComponent = null;
            // If no cell carries the vertex, the rect stays null.
            var sourceRect = (emptyPipeComponent=listEmptyPipeComponent.Find(s => s.Vertex == source)) != null ? emptyPipeComponent.GetComponent<RectTransform>() : null;
            var destinationRect = (emptyPipeComponent = listEmptyPipeComponent.Find(s => s.Vertex == destination)) != null ? emptyPipeComponent.GetComponent<RectTransform>() : null;

            innerLine = DrawLine(_eColor, sourceRect, destinationRect, source, destination, PipeColor.GetColor(_eColor));
            // Calling Update straight away places the points now instead of waiting for the next
            // frame's Update.
            innerLine.uiLineConnector.Update();
            return innerLine;
        }


        /// <summary>
        /// Finds the line in either direction, detaches it from its transforms, disables it and
        /// returns it to the pool under this manager; if the list removal fails, it logs
        /// source-&gt;destination and returns null.
        /// </summary>
        public InnerConnector RemoveLine(EColor eColor, int source, int destination)
        {
            var innerLines = innerConnectors.Find(s => s.eColor == eColor && ((s.Source == source && s.Destination == destination) || (s.Destination == source && s.Source == destination)));
            innerLines.uiLineConnector.transforms = new RectTransform[0];
            innerLines.uiLineConnector.transform.gameObject.SetActive(false);
            spawnPool.Despawn(innerLines.uiLineConnector.transform, this.transform);
            if (!innerConnectors.Remove(innerLines))
            {
                LogUtil.LogError(string.Format("删线失败：{0}->{1}", source, destination));
                return null;
            }
            return innerLines;
        }

        public InnerConnector RemoveLine(InnerConnector line)
        {
            return RemoveLine(line.eColor, line.Source, line.Destination);
        }

        public void RemoveVertex(EColor eColor, int vertex)
        {
            // The matches are copied out first because RemoveLine shrinks innerConnectors, and
            // changing a list while enumerating it throws.
            var list = innerConnectors.FindAll(s => s.eColor == eColor && (s.Source == vertex || s.Destination == vertex));
            foreach (var line in list)
            {
                RemoveLine(line.eColor, line.Source, line.Destination);
            }
        }

        /// <summary>
        /// Hands out the live list, not a copy, so callers see and affect the manager's own
        /// records.
        /// </summary>
        public List<InnerConnector> GetInnerConnectors()
        {
            return innerConnectors;
        }

        public void Clear()
        {
            // Each RemoveLine shrinks the list, so taking index 0 again and again empties it.
            while (innerConnectors.Count > 0)
            {
                RemoveLine(innerConnectors[0]);
            }
        }


    }
}
