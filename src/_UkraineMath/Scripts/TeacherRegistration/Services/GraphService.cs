// File: GraphService.cs

using _UkraineMath.Scripts.Registration.View;
using QuikGraph;

namespace _UkraineMath.Scripts.TeacherRegistration.Services
{
    /// <summary>
    /// Fluent wrapper over a QuikGraph adjacency graph, with each step as a vertex and each
    /// transition as a directed edge.
    /// </summary>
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
        
        /// <summary>
        /// Counts vertices only; edges don't affect it.
        /// </summary>
        public int GetItemCount() => _graph.VertexCount;
        
        public GraphService<TVertex> AddRelation(TVertex fromVertex, TVertex toVertex)
        {
            _graph.AddEdge(new Edge<TVertex>(fromVertex, toVertex));
            return this;
        }

        /// <summary>
        /// Returns the live graph held in the field, so changes made through it affect this
        /// service.
        /// </summary>
        public AdjacencyGraph<TVertex, Edge<TVertex>> GetGraph()
        {
            return _graph;
        }
    }
}
