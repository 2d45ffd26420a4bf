/*
 * Wraps a QuikGraph adjacency graph with chainable calls. AddItem adds a vertex and AddRelation
 * adds a directed edge from the first item to the second. Each returns the service itself.
 */
using QuikGraph;

namespace _UkraineMath.Scripts.StudentRegistration.Services
{
    public class GraphService<TVertex>
    {
        private readonly AdjacencyGraph<TVertex, Edge<TVertex>> _graph;

        public GraphService()
        {
            _graph = new AdjacencyGraph<TVertex, Edge<TVertex>>();
        }

        public GraphService<TVertex> AddItem(TVertex vertex)
        {
            _graph.AddVertex(vertex);
            return this;
        }

        public int GetItemCount()
        {
            return _graph.VertexCount;
        }

        public GraphService<TVertex> AddRelation(TVertex fromVertex, TVertex toVertex)
        {
            _graph.AddEdge(new Edge<TVertex>(fromVertex, toVertex));
            return this;
        }

        /// <summary>
        /// Returns the live graph, not a copy, so changes by callers show up in the service.
        /// </summary>
        public AdjacencyGraph<TVertex, Edge<TVertex>> GetGraph()
        {
            return _graph;
        }
    }
}
