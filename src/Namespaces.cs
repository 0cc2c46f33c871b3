// The project's own namespaces that some files import and nothing is declared in.
namespace Assets.CsScript { }
namespace Assets.Script.Game { }
namespace Assets.Script.Frame.Extern { }
namespace Assets.Script.CommonData { }
namespace UI { }
