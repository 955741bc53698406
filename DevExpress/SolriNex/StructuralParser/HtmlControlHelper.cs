/*
 * Maps an HTML tag name to the simple name of the matching server-side HTML control class,
 * matching without regard to case; for input tags the type attribute picks the class instead. Tags
 * outside the table map to HtmlGenericControl. IsInputControl tells input elements apart by name.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
  internal class HtmlControlHelper {
    static string GetHtmlInputControlSimpleTypeName(string type) {
      string result = "HtmlInputText";

      if (string.IsNullOrEmpty(type))
        return result;

      // No type is a text input. Type values are matched without regard to case; an unknown type
      // gives the generic input control.
      type = type.ToLower();
      //from the list of controls in Visual Studio 8 Web.css class library
      switch (type) {
        case "button":
          return "HtmlInputButton";
        case "submit":
          return "HtmlInputSubmit";
        case "reset":
          return "HtmlInputReset";
        case "checkbox":
          return "HtmlInputCheckBox";
        case "file":
          return "HtmlInputFile";
        case "image":
          return "HtmlInputImage";
        case "password":
          return "HtmlInputPassword";
        case "radio":
          return "HtmlInputRadioButton";
        case "text":
          return "HtmlInputText";
        default:
          return "HtmlInputControl";
      }
    }

    /// <summary>
    /// A null or empty tag name gives an empty string, not HtmlGenericControl.
    /// </summary>
    public static string GetSimpleTypeName(string tagName, string type) {
      string result = string.Empty;
      
      if (string.IsNullOrEmpty(tagName))
        return result;
      
      tagName = tagName.ToLower();
      
      //from the list of controls in Visual Studio 8 Web.css class library
      switch (tagName) {
        case "form":
          return "HtmlForm";
        case "a":
          return "HtmlAnchor";
        case "button":
          return "HtmlButton";
        case "head":         
          return "HtmlHead";
        case "img":
          return "HtmlImage";
        case "meta":
          return "HtmlMeta";
        case "select":
          return "HtmlSelect";
        case "table":
          return "HtmlTable";
        case "td":
        // Header and data cells map to the same cell class.
        case "th":
          return "HtmlTableCell";
        case "tr":
          return "HtmlTableRow";
        case "textarea":
          return "HtmlTextArea";
        case "title":
          return "HtmlTitle";
        case "input":
          // Only input tags use the type argument; it is ignored for all other tags.
          return GetHtmlInputControlSimpleTypeName(type);
        default:
          return "HtmlGenericControl";
      }
    }

    public static bool IsInputControl(HtmlElement control) {
      // A null control or an empty name is never an input control.
      if (control == null || string.IsNullOrEmpty(control.Name))
        return false;
      return (control.Name.ToLower() == "input");
    }
  }
}
