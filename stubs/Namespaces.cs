// Stand-in for the outside runtime: marks the namespaces that src/ imports but takes no type from.
namespace GeneXus.Mail { static class Placeholder { } }
namespace GeneXus.Printer { static class Placeholder { } }
namespace GeneXus.Search { static class Placeholder { } }
namespace GeneXus.Resources { static class Placeholder { } }
namespace GeneXus.Reorg { static class Placeholder { } }
namespace GeneXus.XML { static class Placeholder { } }
