/*
 * Plain containers: a Section holds a list of Ls_Pipe entries under an Id, and Sections holds
 * Section objects under an Id.
 */
namespace Plumber
{
    using System.Collections.Generic;

    public class Section
    {
        public int Id;
        public List<Ls_Pipe> Levels = new List<Ls_Pipe>();
    }

    public class Sections
    {
        public int Id;
        public List<Section> sections = new List<Section>();
    }
}
