/*
 * Builds the XML for a Word text box that holds one Paragraph. The nodes are created in the
 * caller's XmlDocument but left unattached, so the caller decides where they go. The public
 * CreateWordTextFieldNode hands off to CreatePict, which emits a VML
 * pict/shape/textbox/txbxContent tree; its shape ids are derived from Id, and its text falls back
 * to Name when the paragraph is blank. The other private builders assemble a markup-compatibility
 * pair: CreateChoiceNode wraps a DrawingML anchor around the wps shape from CreateGraphicNode, and
 * CreateFallbackNode wraps a VML shapetype plus shape. Id, Name and TextContent are the only
 * instance members these builders read, and CreatePict can write Name into TextContent.
 */
using cz.belletix.OpenXML.LibXLSX;
using System;
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement
{
    /// <summary>
    /// Marked serializable so instances can pass through .NET serialization along with their
    /// Paragraph.
    /// </summary>
    [Serializable()]
    public class TextField : WordElementBase
    {
        /// <summary>
        /// Local names of the elements and attributes the builders emit. The namespace URI is
        /// passed separately at each CreateElement or CreateAttribute call, so a constant alone
        /// does not decide which schema a node lands in. Because these are public const values,
        /// changing one changes every element or attribute that uses it, including in callers
        /// compiled against them.
        /// </summary>
        public const string AdjustValueListNode = "avList";
        public const string AlignNode = "align";
        public const string AllowOverlapAttribute = "allowOverlap";
        public const string AlternateContentNode = "AlternateContent";
        public const string AnchorAttribute = "anchor";
        public const string AnchorControlAttribute = "anchorCtr";
        /// <summary>
        /// Holds the same string as AnchorAttribute. CreateChoiceNode uses it as the wp:anchor
        /// element name, and CreateGraphicNode also uses it as the anchor attribute name on bodyPr.
        /// </summary>
        public const string AnchorNode = "anchor";
        public const string AnchoryAttribute = "anchory";
        public const string BAttribute = "b";
        public const string BehindDocAttribute = "behindDoc";
        public const string BlackWhiteModeAttribute = "bwMode";
        public const string BottomInsideAttribute = "bIns";
        public const string CameraNode = "camera";
        public const string ChoiceNode = "Choice";
        public const string ConnectTypeAttribute = "connecttype";
        public const string CoordinateSizeAttribute = "coordsize";
        public const string CXAttribute = "cx";
        public const string CYAttribute = "cy";
        public const string DirectionAttribute = "dir";
        public const string DistanceBAttribute = "distB";
        public const string DistanceLAttribute = "distL";
        public const string DistanceRAttribute = "distR";
        public const string DistanceTAttribute = "distT";
        public const string DocumentPropertyNode = "docPr";
        public const string DrawingNode = "drawing";
        public const string EffectExtentNode = "effectExtent";
        public const string ExtentNode = "extent";
        public const string ExtentsNode = "ext";
        public const string FallbackNode = "Fallback";
        public const string FillColorArrtibute = "fillcolor";
        public const string GradientShapeOkAttribute = "gradientshapeok";
        public const string GraphicDataNode = "graphicData";
        public const string GraphicFrameLocksNode = "graphicFrameLocks";
        public const string GraphicFramePropertyNode = "cNvGraphicFramePr";
        public const string GraphicNode = "graphic";
        public const string HeadEndNode = "headEnd";
        public const string IdAttribute = "id";
        public const string InsetAttribute = "inset";
        public const string JoinStyleAttribute = "joinstyle";
        public const string LAttribute = "l";
        public const string LayoutInCellAttribute = "layoutInCell";
        public const string LeftInsideAttribute = "lIns";
        public const string LightRigNode = "lightRig";
        public const string LimitAttribute = "lim";
        public const string LockedAttribute = "locked";
        public const string LuminanceModulationNode = "lumMod";
        /// <summary>
        /// Serves both as the miter element name in CreateGraphicNode and as the joinstyle
        /// attribute value on VML stroke elements, so renaming it changes both outputs.
        /// </summary>
        public const string MiterNode = "miter";
        public const string NameAttribute = "name";
        public const string NoAutoFitNode = "noAutofit";
        public const string NoChangeArrowheadsAttribute = "noChangeArrowheads";
        public const string NoFillNode = "noFill";
        public const string NonvisualSpacePropertyNode = "cNvSpPr";
        public const string OffsetNode = "off";
        public const string OutlineNode = "ln";
        public const string PathAttribute = "path";
        /// <summary>
        /// Serves as the VML path element name and also as the path attribute name on the shapetype
        /// in CreateShapeTypeNode.
        /// </summary>
        public const string PathNode = "path";
        public const string PercentHeightNode = "pctHeight";
        public const string PercentWidthNode = "pctWidth";
        public const string PictNode = "pict";
        public const string PositionHNode = "positionH";
        public const string PositionVNode = "positionV";
        public const string PresetGeometryNode = "prstGeom";
        public const string PresetAttribute = "prst";
        public const string RAttribute = "r";
        public const string RelativeFromAttribute = "relativeFrom";
        public const string RelativeHeightAttribute = "relativeHeight";
        public const string RequiresAttribute = "Requires";
        public const string RigAttribute = "rig";
        public const string RightInsideAttribute = "rIns";
        public const string RotationAttribute = "rot";
        public const string Scene3DTypeNode = "scene3d";
        public const string SchemeColorNode = "schemeClr";
        public const string Shape3DTypeNode = "sp3d";
        public const string ShapeNode = "shape";
        public const string ShapeTypeNode = "shapetype";
        public const string SimplePositionNode = "simplePos";
        public const string SizeRelativeHNode = "sizeRelH";
        public const string ShapeLocksNode = "spLocks";
        public const string ShapePropertiesNode = "spPr";
        public const string SizeRelativeVNode = "sizeRelV";
        public const string SolidFillNode = "solidFill";
        public const string SpidAttribute = "spid";
        public const string SptAttribute = "spt";
        public const string StrokedAttribute = "stroked";
        public const string StrokeNode = "stroke";
        public const string StrokeWeightAttribute = "strokeweight";
        public const string StyleAttribute = "style";
        public const string TailEndNode = "tailEnd";
        public const string TAttribute = "t";
        public const string TextBodyPropertiesNode = "bodyPr";
        public const string TextBoxAttribute = "txBox";
        public const string TextboxContentNode = "txbxContent";
        public const string TextBoxInfoNode = "txbx";
        public const string TextboxNode = "textbox";
        public const string TopInsideAttribute = "tIns";
        public const string TransformNode = "xfrm";
        public const string TypeAttribute = "type";
        public const string ValueAttribute = "val";
        public const string VerticalAttribute = "vert";
        public const string WordShapeProcessNode = "wsp";
        public const string WrapAttribute = "wrap";
        /// <summary>
        /// Holds the same string as WrapAttribute. It is the element name for the Office-word wrap
        /// node in CreateShapeNode, while WrapAttribute is written on bodyPr.
        /// </summary>
        public const string WrapNode = "wrap";
        public const string WrapSquareNode = "wrapSquare";
        public const string WrapTextAttribute = "wrapText";
        public const string XAttribute = "x";
        public const string YAttribute = "y";

        /// <summary>
        /// The defaults make the builders runnable straight away: Id 0 gives CreatePict the shape
        /// id "Textové pole 2" and spid "_x0000_s1026", and the empty Name means a blank paragraph
        /// stays blank.
        /// </summary>
        public TextField() : base()
        {
            // int.MinValue is the starting value; none of the XML builders in this class read this
            // property.
            DocumentItemId = int.MinValue;
            Id = 0;
            Name = string.Empty;
            // TextContent has a private setter, so this is the only assignment. Callers change the
            // text box contents by editing this Paragraph instance, not by replacing it.
            TextContent = new Paragraph();
        }

        #region Element TextField
        public int DocumentItemId { get; set; }

        /// <summary>
        /// Id pole
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Název pole (pojmenování je vhodné pro pozdější pokud potřebujete změnit hodnotu pole při doplňování informací do word šablony)
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Every builder that emits txbxContent asks this paragraph for a node with its own
        /// CreateWordParagraphNode call. CreatePict can overwrite its Text with Name when it is
        /// blank.
        /// </summary>
        public Paragraph TextContent { get; private set; }
        #endregion

        /// <summary>
        /// Vytvoří uzel textového pole v open xml
        /// </summary>
        /// <param name="XMLDocumentObject">XML Dokument</param>
        /// <returns>Element</returns>
        public XmlNode CreateWordTextFieldNode(XmlDocument XMLDocumentObject)
        {
            // Only the VML form from CreatePict is produced here; the Choice/Fallback builders are
            // not on this path.
            return CreatePict(XMLDocumentObject);
        }

        /// <summary>
        /// Returns an mc:Choice carrying Requires="wps". Under it sits w:drawing containing a
        /// wp:anchor, which positions a fixed-size box relative to the column horizontally and the
        /// line vertically, with square wrapping on both sides. Id and Name flow into docPr; the
        /// shape itself comes from CreateGraphicNode.
        /// </summary>
        private XmlNode CreateChoiceNode(XmlDocument oXMLDocument)
        {
            // Element names carry no prefix, so when the document is saved the serializer declares
            // each namespace as a default xmlns wherever it changes between parent and child.
            XmlNode choiceNode = oXMLDocument.CreateElement(TextField.ChoiceNode, Document.MarkupCompatibilityXmlNsUri);
            choiceNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.RequiresAttribute));
            // Attributes[name] finds an attribute by its qualified name, so indexing right after
            // Append reaches the attribute just added. This append-then-index pattern repeats
            // through every builder.
            choiceNode.Attributes[TextField.RequiresAttribute].Value = "wps";

            XmlNode drawingNode = oXMLDocument.CreateElement(TextField.DrawingNode, Document.WordMainXmlNsUri);
            // The wordprocessingDrawing namespace URI is repeated literally in each wp element
            // below, so all of these strings must be changed together.
            XmlNode anchorNode = oXMLDocument.CreateElement(TextField.AnchorNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.DistanceBAttribute));
            anchorNode.Attributes[TextField.DistanceBAttribute].Value = "0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.DistanceLAttribute));
            anchorNode.Attributes[TextField.DistanceLAttribute].Value = "0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.DistanceRAttribute));
            anchorNode.Attributes[TextField.DistanceRAttribute].Value = "0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.DistanceTAttribute));
            anchorNode.Attributes[TextField.DistanceTAttribute].Value = "0";
            // The simplePos attribute shares its name with the simplePos child element appended
            // later. The attribute value 0 leaves positioning to positionH/positionV rather than
            // the simplePos x/y.
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.SimplePositionNode));
            anchorNode.Attributes[TextField.SimplePositionNode].Value = "0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.RelativeHeightAttribute));
            // Written as a fixed value, so several text fields produced by this builder all get
            // the same relativeHeight.
            anchorNode.Attributes[TextField.RelativeHeightAttribute].Value = "251660288";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.BehindDocAttribute));
            anchorNode.Attributes[TextField.BehindDocAttribute].Value = "0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.LockedAttribute));
            anchorNode.Attributes[TextField.LockedAttribute].Value = "0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.LayoutInCellAttribute));
            anchorNode.Attributes[TextField.LayoutInCellAttribute].Value = "1";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.AllowOverlapAttribute));
            anchorNode.Attributes[TextField.AllowOverlapAttribute].Value = "1";

            // Emitted with x and y at 0; it is still required as the first anchor child, even
            // though the simplePos attribute turns it off.
            XmlNode simplePositionNode = oXMLDocument.CreateElement(TextField.SimplePositionNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            simplePositionNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.XAttribute));
            simplePositionNode.Attributes[TextField.XAttribute].Value = "0";
            simplePositionNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.YAttribute));
            simplePositionNode.Attributes[TextField.YAttribute].Value = "0";

            // Horizontal placement is measured from the column, aligned left via the align child
            // appended below.
            XmlNode positionHNode = oXMLDocument.CreateElement(TextField.PositionHNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            positionHNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.RelativeFromAttribute));
            positionHNode.Attributes[TextField.RelativeFromAttribute].Value = "column";

            XmlNode positionVNode = oXMLDocument.CreateElement(TextField.PositionVNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            positionVNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.RelativeFromAttribute));
            positionVNode.Attributes[TextField.RelativeFromAttribute].Value = "line";

            // Two separate align elements are created because one XmlNode can have only one
            // parent; appending the same node to both positionH and positionV would move it.
            XmlNode horizontalAlignNode = oXMLDocument.CreateElement(TextField.AlignNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            horizontalAlignNode.InnerText = "left";
            XmlNode verticalAlignNode = oXMLDocument.CreateElement(TextField.AlignNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            verticalAlignNode.InnerText = "top";

            // The extent is given in EMUs, at 12700 EMU per point: 1155600 / 12700 = 91pt wide and
            // 180000 / 12700 ≈ 14.17pt high. The same pair is repeated in the a:ext written by
            // CreateGraphicNode, so the two must stay equal.
            XmlNode extentNode = oXMLDocument.CreateElement(TextField.ExtentNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            extentNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.CXAttribute));
            extentNode.Attributes[TextField.CXAttribute].Value = "1155600";
            extentNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.CYAttribute));
            extentNode.Attributes[TextField.CYAttribute].Value = "180000";

            // Fixed extra margins around the box on the bottom, left, right and top; they do not
            // depend on the extent above.
            XmlNode effectExtentNode = oXMLDocument.CreateElement(TextField.EffectExtentNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            effectExtentNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.BAttribute));
            effectExtentNode.Attributes[TextField.BAttribute].Value = "48895";
            effectExtentNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.LAttribute));
            effectExtentNode.Attributes[TextField.LAttribute].Value = "57150";
            effectExtentNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.RAttribute));
            effectExtentNode.Attributes[TextField.RAttribute].Value = "44450";
            effectExtentNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.TAttribute));
            effectExtentNode.Attributes[TextField.TAttribute].Value = "57150";

            // Square wrapping with text allowed on both sides of the box.
            XmlNode wrapNode = oXMLDocument.CreateElement(TextField.WrapSquareNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            wrapNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.WrapTextAttribute));
            wrapNode.Attributes[TextField.WrapTextAttribute].Value = "bothSides";

            XmlNode documentPropertyNode = oXMLDocument.CreateElement(TextField.DocumentPropertyNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            documentPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.IdAttribute));
            // docPr takes Id and Name unchanged, so the caller is responsible for keeping Id
            // distinct across the drawing objects in one document. Name is written even when
            // empty.
            documentPropertyNode.Attributes[TextField.IdAttribute].Value = Id.ToString();
            documentPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.NameAttribute));
            documentPropertyNode.Attributes[TextField.NameAttribute].Value = Name;

            // An empty cNvGraphicFramePr that receives only the graphicFrameLocks child.
            XmlNode graphicFramePropertyNode = oXMLDocument.CreateElement(TextField.GraphicFramePropertyNode, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");

            // The relative-size elements live in the Word 2010 drawing namespace rather than the
            // 2006 one used for the anchor itself.
            XmlNode sizeRelativeHNode = oXMLDocument.CreateElement(TextField.SizeRelativeHNode, "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
            sizeRelativeHNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.RelativeFromAttribute));
            sizeRelativeHNode.Attributes[TextField.RelativeFromAttribute].Value = "margin";
            XmlNode sizeRelativeVNode = oXMLDocument.CreateElement(TextField.SizeRelativeVNode, "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
            sizeRelativeVNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.RelativeFromAttribute));
            sizeRelativeVNode.Attributes[TextField.RelativeFromAttribute].Value = "margin";

            // A percentage of 0 means the box keeps the absolute extent rather than scaling with
            // the margin.
            XmlNode percentWidthNode = oXMLDocument.CreateElement(TextField.PercentWidthNode, "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
            percentWidthNode.InnerText = "0";
            XmlNode percentHeightNode = oXMLDocument.CreateElement(TextField.PercentHeightNode, "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
            percentHeightNode.InnerText = "0";

            // Emitted with no attributes, so it adds no locks.
            XmlNode graphicFrameLocksNode = oXMLDocument.CreateElement(TextField.GraphicFrameLocksNode, "http://schemas.openxmlformats.org/drawingml/2006/main");

            // Children are wired up only after all nodes exist, so the attribute setup above does
            // not depend on tree position.
            positionHNode.AppendChild(horizontalAlignNode);
            positionVNode.AppendChild(verticalAlignNode);
            graphicFramePropertyNode.AppendChild(graphicFrameLocksNode);
            sizeRelativeHNode.AppendChild(percentWidthNode);
            sizeRelativeVNode.AppendChild(percentHeightNode);

            // Append order becomes document order. The wp:anchor schema expects simplePos,
            // positionH, positionV, extent, effectExtent, wrap, docPr, cNvGraphicFramePr, graphic,
            // and then the relative-size extensions, so reordering these calls changes validity.
            anchorNode.AppendChild(simplePositionNode);
            anchorNode.AppendChild(positionHNode);
            anchorNode.AppendChild(positionVNode);
            anchorNode.AppendChild(extentNode);
            anchorNode.AppendChild(effectExtentNode);
            anchorNode.AppendChild(wrapNode);
            anchorNode.AppendChild(documentPropertyNode);
            anchorNode.AppendChild(graphicFramePropertyNode);
            // Builds the a:graphic subtree at this point, so the paragraph node is requested from
            // TextContent while the Choice branch is being built.
            anchorNode.AppendChild(CreateGraphicNode(oXMLDocument));
            anchorNode.AppendChild(sizeRelativeHNode);
            anchorNode.AppendChild(sizeRelativeVNode);

            // Only the anchor goes under drawing; no inline form is produced.
            drawingNode.AppendChild(anchorNode);

            choiceNode.AppendChild(drawingNode);
            return choiceNode;
        }

        /// <summary>
        /// Returns an mc:Fallback holding a w:pict, with the VML shapetype followed by the shape
        /// that uses it.
        /// </summary>
        private XmlNode CreateFallbackNode(XmlDocument oXMLDocument)
        {
            XmlNode fallbackNode = oXMLDocument.CreateElement(TextField.FallbackNode, Document.MarkupCompatibilityXmlNsUri);
            XmlNode pictureNode = oXMLDocument.CreateElement(TextField.PictNode, Document.WordMainXmlNsUri);
            // The shapetype is appended before the shape, and both carry Id as their id or type,
            // which is what ties them together.
            pictureNode.AppendChild(CreateShapeTypeNode(oXMLDocument));
            pictureNode.AppendChild(CreateShapeNode(oXMLDocument));

            fallbackNode.AppendChild(pictureNode);
            return fallbackNode;
        }

        /// <summary>
        /// Returns a:graphic → a:graphicData → wps:wsp. The wsp holds a text-box flag, shape
        /// properties, the txbx content and bodyPr, in that order. The fill is a scheme background
        /// colour with luminance modulated to 85000, there is no outline fill, the 3D settings are
        /// fixed, the text has zero insets, no wrap, and no autofit.
        /// </summary>
        private XmlNode CreateGraphicNode(XmlDocument oXMLDocument)
        {
            // graphicData is created without a uri attribute; only its wsp child identifies the
            // content.
            XmlNode graphicNode = oXMLDocument.CreateElement(TextField.GraphicNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode graphicDataNode = oXMLDocument.CreateElement(TextField.GraphicDataNode, "http://schemas.openxmlformats.org/drawingml/2006/main");

            // The wps elements use the Word 2010 wordprocessingShape namespace, while geometry and
            // fill children use the DrawingML main namespace. Which one each CreateElement passes
            // decides the namespace of that element in the output.
            XmlNode wordShapeProcessNode = oXMLDocument.CreateElement(TextField.WordShapeProcessNode, "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
            XmlNode nonVisualShapePropertyNode = oXMLDocument.CreateElement(TextField.NonvisualSpacePropertyNode, "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
            XmlNode shapeLockNode = oXMLDocument.CreateElement(TextField.ShapeLocksNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode shapePropertiesNode = oXMLDocument.CreateElement(TextField.ShapePropertiesNode, "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
            XmlNode transformNode = oXMLDocument.CreateElement(TextField.TransformNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode offsetNode = oXMLDocument.CreateElement(TextField.OffsetNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode extentsNode = oXMLDocument.CreateElement(TextField.ExtentsNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode presetGeometryNode = oXMLDocument.CreateElement(TextField.PresetGeometryNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode adjustValueListNode = oXMLDocument.CreateElement(TextField.AdjustValueListNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode outlineNode = oXMLDocument.CreateElement(TextField.OutlineNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode solidFillNode = oXMLDocument.CreateElement(TextField.SolidFillNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode schemeColorNode = oXMLDocument.CreateElement(TextField.SchemeColorNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode luminanceModulationNode = oXMLDocument.CreateElement(TextField.LuminanceModulationNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode noFillNode = oXMLDocument.CreateElement(TextField.NoFillNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode miterNode = oXMLDocument.CreateElement(TextField.MiterNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode headEndNode = oXMLDocument.CreateElement(TextField.HeadEndNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode tailEndNode = oXMLDocument.CreateElement(TextField.TailEndNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode scene3DNode = oXMLDocument.CreateElement(TextField.Scene3DTypeNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode cameraNode = oXMLDocument.CreateElement(TextField.CameraNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode lightRigNode = oXMLDocument.CreateElement(TextField.LightRigNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode shape3DNode = oXMLDocument.CreateElement(TextField.Shape3DTypeNode, "http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode textboxInfoNode = oXMLDocument.CreateElement(TextField.TextBoxInfoNode, "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
            // txbxContent is a WordprocessingML element, so it takes the main Word namespace even
            // though it sits inside wps:txbx.
            XmlNode textboxContentNode = oXMLDocument.CreateElement(TextField.TextboxContentNode, Document.WordMainXmlNsUri);
            XmlNode textBodyPropertyNode = oXMLDocument.CreateElement(TextField.TextBodyPropertiesNode, "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
            XmlNode autofitNode = oXMLDocument.CreateElement(TextField.NoAutoFitNode, "http://schemas.openxmlformats.org/drawingml/2006/main");

            // txBox="1" marks this wsp as a text box, not a plain shape.
            nonVisualShapePropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.TextBoxAttribute));
            nonVisualShapePropertyNode.Attributes[TextField.TextBoxAttribute].Value = "1";
            shapeLockNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.NoChangeArrowheadsAttribute));
            shapeLockNode.Attributes[TextField.NoChangeArrowheadsAttribute].Value = "1";
            shapePropertiesNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.BlackWhiteModeAttribute));
            shapePropertiesNode.Attributes[TextField.BlackWhiteModeAttribute].Value = "auto";
            offsetNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.XAttribute));
            offsetNode.Attributes[TextField.XAttribute].Value = "0";
            offsetNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.YAttribute));
            offsetNode.Attributes[TextField.YAttribute].Value = "0";
            // Must match the cx/cy of the wp:extent in CreateChoiceNode (1155600 by 180000 EMU),
            // or the shape and its anchor frame disagree in size.
            extentsNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.CXAttribute));
            extentsNode.Attributes[TextField.CXAttribute].Value = "1155600";
            extentsNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.CYAttribute));
            extentsNode.Attributes[TextField.CYAttribute].Value = "180000";
            presetGeometryNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.PresetAttribute));
            presetGeometryNode.Attributes[TextField.PresetAttribute].Value = "rect";
            // bg1 names the scheme background colour; the lumMod child appended under it scales
            // its luminance by 85000 in DrawingML's thousandths-of-a-percent units, which is 85%.
            schemeColorNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.ValueAttribute));
            schemeColorNode.Attributes[TextField.ValueAttribute].Value = "bg1";
            luminanceModulationNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.ValueAttribute));
            luminanceModulationNode.Attributes[TextField.ValueAttribute].Value = "85000";
            // Created by literal name "w" rather than a constant; it sets the line width to 0.
            outlineNode.Attributes.Append(oXMLDocument.CreateAttribute("w"));
            outlineNode.Attributes["w"].Value = "0";
            miterNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.LimitAttribute));
            miterNode.Attributes[TextField.LimitAttribute].Value = "800000";
            cameraNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.PresetAttribute));
            cameraNode.Attributes[TextField.PresetAttribute].Value = "orthographicFront";
            lightRigNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.RigAttribute));
            lightRigNode.Attributes[TextField.RigAttribute].Value = "threePt";
            lightRigNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.DirectionAttribute));
            lightRigNode.Attributes[TextField.DirectionAttribute].Value = "t";
            // All four insets are 0 so the text touches the box edges; anchor "t" keeps it at the
            // top and anchorCtr 0 stops horizontal centring.
            textBodyPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.RotationAttribute));
            textBodyPropertyNode.Attributes[TextField.RotationAttribute].Value = "0";
            textBodyPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.VerticalAttribute));
            textBodyPropertyNode.Attributes[TextField.VerticalAttribute].Value = "horz";
            textBodyPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.WrapAttribute));
            textBodyPropertyNode.Attributes[TextField.WrapAttribute].Value = "none";
            textBodyPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.LeftInsideAttribute));
            textBodyPropertyNode.Attributes[TextField.LeftInsideAttribute].Value = "0";
            textBodyPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.TopInsideAttribute));
            textBodyPropertyNode.Attributes[TextField.TopInsideAttribute].Value = "0";
            textBodyPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.RightInsideAttribute));
            textBodyPropertyNode.Attributes[TextField.RightInsideAttribute].Value = "0";
            textBodyPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.BottomInsideAttribute));
            textBodyPropertyNode.Attributes[TextField.BottomInsideAttribute].Value = "0";
            // Uses the AnchorNode constant as an attribute name; its string is the same as
            // AnchorAttribute, so the output attribute is named "anchor".
            textBodyPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.AnchorNode));
            textBodyPropertyNode.Attributes[TextField.AnchorNode].Value = "t";
            textBodyPropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.AnchorControlAttribute));
            textBodyPropertyNode.Attributes[TextField.AnchorControlAttribute].Value = "0";

            // As in CreateChoiceNode, every node is created first and linked only here; the order
            // of appends under each parent is the output child order.
            schemeColorNode.AppendChild(luminanceModulationNode);
            nonVisualShapePropertyNode.AppendChild(shapeLockNode);
            transformNode.AppendChild(offsetNode);
            transformNode.AppendChild(extentsNode);
            presetGeometryNode.AppendChild(adjustValueListNode);
            solidFillNode.AppendChild(schemeColorNode);
            scene3DNode.AppendChild(cameraNode);
            scene3DNode.AppendChild(lightRigNode);
            // Calls CreateWordParagraphNode for this tree instead of reusing a node from another
            // builder; a node can have only one parent, so sharing one would move it out of the
            // other tree.
            textboxContentNode.AppendChild(TextContent.CreateWordParagraphNode(oXMLDocument));
            outlineNode.AppendChild(noFillNode);
            outlineNode.AppendChild(miterNode);
            outlineNode.AppendChild(headEndNode);
            outlineNode.AppendChild(tailEndNode);
            // spPr children are appended in the DrawingML order xfrm, prstGeom, solidFill, ln,
            // scene3d, sp3d.
            shapePropertiesNode.AppendChild(transformNode);
            shapePropertiesNode.AppendChild(presetGeometryNode);
            shapePropertiesNode.AppendChild(solidFillNode);
            shapePropertiesNode.AppendChild(outlineNode);
            shapePropertiesNode.AppendChild(scene3DNode);
            shapePropertiesNode.AppendChild(shape3DNode);
            textboxInfoNode.AppendChild(textboxContentNode);
            textBodyPropertyNode.AppendChild(autofitNode);
            // The wsp children follow the sequence cNvSpPr, spPr, txbx, bodyPr, which the wps
            // schema expects.
            wordShapeProcessNode.AppendChild(nonVisualShapePropertyNode);
            wordShapeProcessNode.AppendChild(shapePropertiesNode);
            wordShapeProcessNode.AppendChild(textboxInfoNode);
            wordShapeProcessNode.AppendChild(textBodyPropertyNode);
            graphicDataNode.AppendChild(wordShapeProcessNode);
            graphicNode.AppendChild(graphicDataNode);
            return graphicNode;
        }

        /// <summary>
        /// Builds the VML form that CreateWordTextFieldNode returns: w:pict containing v:shape,
        /// which holds stroke, formulas, path, textbox and o:anchorlock. The shape id and spid are
        /// computed from Id, and the textbox style points back to the shape id. Before emitting the
        /// paragraph it writes Name into TextContent when the paragraph text is blank.
        /// </summary>
        private XmlNode CreatePict(XmlDocument oXMLDocument)
        {
            XmlNode pictureNode = oXMLDocument.CreateElement(TextField.PictNode, Document.WordMainXmlNsUri);
            // The shape is created in the VML namespace, while its spid, spt, connecttype and the
            // encoded attribute below go into the Office namespace through the helper's optional
            // namespace argument.
            XmlNode shapeNode = oXMLDocument.CreateElement(TextField.ShapeNode, Document.VectorMarkupLanguageUri);
            // The visible shape id is Id + 2 appended to a fixed label, so Id 0 gives "Textové
            // pole 2" and Id 5 gives "Textové pole 7". The textbox style later references this
            // exact string, so both uses must come from this one variable.
            string strShapeId = "Textové pole " + (Id + 2);
            shapeNode.AppendNewAttribute(oXMLDocument, TextField.IdAttribute, strShapeId);
            // A fixed 93pt by 18pt box positioned relative to the character and line, with no
            // wrapping. None of these values depend on the properties.
            shapeNode.AppendNewAttribute(oXMLDocument, TextField.StyleAttribute, "width:93pt;height:18pt;visibility:visible;mso-wrap-style:none;mso-width-percent:0;mso-left-percent:-10001;mso-top-percent:-10001;mso-wrap-distance-left:9pt;mso-wrap-distance-top:0;mso-wrap-distance-right:9pt;mso-wrap-distance-bottom:0;mso-position-horizontal:absolute;mso-position-horizontal-relative:char;mso-position-vertical:absolute;mso-position-vertical-relative:line;mso-width-percent:0;mso-left-percent:-10001;mso-top-percent:-10001;mso-width-relative:margin;mso-height-relative:margin;v-text-anchor:top");
            // Written with an empty value.
            shapeNode.AppendNewAttribute(oXMLDocument, "alt", string.Empty);
            // Sets the shape's internal coordinate space to 1181100 by 424461. The path,
            // textboxrect and connectlocs values below are all expressed in this space, so
            // changing it means changing them too.
            shapeNode.AppendNewAttribute(oXMLDocument, TextField.CoordinateSizeAttribute, "1181100,424461");
            // spid is Id + 1026 after the fixed prefix: Id 0 gives "_x0000_s1026" and Id 5 gives
            // "_x0000_s1031". Two fields with the same Id therefore get the same spid.
            shapeNode.AppendNewAttribute(oXMLDocument, TextField.SpidAttribute, "_x0000_s" + (Id + 1026), Document.OfficeXmlNsUri);
            shapeNode.AppendNewAttribute(oXMLDocument, TextField.FillColorArrtibute, "#d8d8d8");
            shapeNode.AppendNewAttribute(oXMLDocument, TextField.SptAttribute, "100", Document.OfficeXmlNsUri);
            // A fixed outline path in the coordinate space set by coordsize; its largest
            // coordinates are 1181100 across and 424461 down, matching that space.
            shapeNode.AppendNewAttribute(oXMLDocument, "path", "m,916v212725,-3175,425450,3175,638175,l1181100,916r,423545l,424461,,916xe");
            // A constant encoded payload written verbatim into an Office-namespace attribute named
            // by the GraphicDataNode constant. It is not computed from Id, Name or TextContent, so
            // it is identical for every text field.
            shapeNode.AppendNewAttribute(oXMLDocument, TextField.GraphicDataNode, @"UEsDBBQABgAIAAAAIQC2gziS/gAAAOEBAAATAAAAW0NvbnRlbnRfVHlwZXNdLnhtbJSRQU7DMBBF&#xA;90jcwfIWJU67QAgl6YK0S0CoHGBkTxKLZGx5TGhvj5O2G0SRWNoz/78nu9wcxkFMGNg6quQqL6RA&#xA;0s5Y6ir5vt9lD1JwBDIwOMJKHpHlpr69KfdHjyxSmriSfYz+USnWPY7AufNIadK6MEJMx9ApD/oD&#xA;OlTrorhX2lFEilmcO2RdNtjC5xDF9pCuTyYBB5bi6bQ4syoJ3g9WQ0ymaiLzg5KdCXlKLjvcW893&#xA;SUOqXwnz5DrgnHtJTxOsQfEKIT7DmDSUCaxw7Rqn8787ZsmRM9e2VmPeBN4uqYvTtW7jvijg9N/y&#xA;JsXecLq0q+WD6m8AAAD//wMAUEsDBBQABgAIAAAAIQA4/SH/1gAAAJQBAAALAAAAX3JlbHMvLnJl&#xA;bHOkkMFqwzAMhu+DvYPRfXGawxijTi+j0GvpHsDYimMaW0Yy2fr2M4PBMnrbUb/Q94l/f/hMi1qR&#xA;JVI2sOt6UJgd+ZiDgffL8ekFlFSbvV0oo4EbChzGx4f9GRdb25HMsYhqlCwG5lrLq9biZkxWOiqY&#xA;22YiTra2kYMu1l1tQD30/bPm3wwYN0x18gb45AdQl1tp5j/sFB2T0FQ7R0nTNEV3j6o9feQzro1i&#xA;OWA14Fm+Q8a1a8+Bvu/d/dMb2JY5uiPbhG/ktn4cqGU/er3pcvwCAAD//wMAUEsDBBQABgAIAAAA&#xA;IQBkzcrdvgMAAMoLAAAOAAAAZHJzL2Uyb0RvYy54bWysVtuO2zYQfS/QfyD4WCCri+W1Law2SDbZ&#xA;oEDSFsgWaB5pirKEUKRC0pY3f5Tv6I91SEo2vdvUclA/SKQ5c85wDjWcm5f7lqMdU7qRosDJVYwR&#xA;E1SWjdgU+M+H+xdLjLQhoiRcClbgR6bxy9uff7rpu5ylspa8ZAoBiNB53xW4NqbLo0jTmrVEX8mO&#xA;CVispGqJganaRKUiPaC3PErj+DrqpSo7JSnTGv594xfxrcOvKkbN71WlmUG8wBCbcU/lnmv7jG5v&#xA;SL5RpKsbOoRBfiCKljQCSA9Qb4ghaKuaZ1BtQ5XUsjJXVLaRrKqGMrcH2E0SP9nNx5p0zO0FkqO7&#xA;Q5r0/wdLf9v9oVBTFngWLzASpAWRHtjeyN3f31AnOUOpTVLf6RxsP3Zgbfav5R7EdhvW3XtJP2sk&#xA;5F1NxIa9Ukr2NSMlBJlYzyhw9Tjagqz7D7IELrI10gHtK9XaDEJOEKCDWI8HgSAeRC1lskySGJYo&#xA;rM0WabpYOgqSj950q807Jh0S2b3XxgtcwsjJUw5bpFII3Rj2F4BVLQfNf4lQjHo0Ugx+T8w/nZrX&#xA;KEtn82w+HKNn4EkAPgCfpwidYnSOIv0RitDJ7+AszyzgmZCn0HwiQ3YZw6n5uTSd6naRzKvk2mUn&#xA;y67dgYaP/D+Fvp4tk8X8Mp2ncISiTT5ModMUklC3ySShU5baPJ1N2Kl6Z/UIzScyzC87TqH500RF&#xA;VvKhgpB6LCp0L4b/YISg9tlyZYtMJ7WtYGGJgXI1TqGE2KpIcvCy1mecoRqEzr6kTnUG9UNnV8kn&#xA;M4OqofPsorBBsNA5u8gZtAidXXkdw/bvIfEK7nd7s3N3sxuM4GZXGMHNvvYluSPG6uVUgSHqgzuk&#xA;LrA/Sk60Vu7Yg3SG5nj/wEkYIj+u0+26oa/Z19A6TdJF6sN+kabz1cDukLIUbgioP7ClLF4NJaRz&#xA;S75UuKUj0yk+FyHPeDtZsKPHaDO+PXhoO2zUH7zRbHx78yFC9/kOex4Nxndo+JydcqmZZ7Bpd2f8&#xA;kH8rW3A1a8mb8r7h3CZcq836jiu0IyDlvfsNAZyYcWHlW80hz87ruxCx+/0bRAs3vkK8aQu8PBiR&#xA;3LYrb0UJsZPckIb7MYTM4Qt1/YttWXzzYvbrve+XLIHtbdayfISGRknfXEIzDINaqq8Y9dBYFlh/&#xA;2RLFMOK/CmiKVkmWQa6Nm2TzRQoTFa6swxUiKEAVGM62H94ZmPk6o7tX0DzdN7bHcVH6SIYJNIxO&#xA;gqG5tR1pOHdWxxb89h8AAAD//wMAUEsDBBQABgAIAAAAIQCSA8N14AAAAAsBAAAPAAAAZHJzL2Rv&#xA;d25yZXYueG1sTI89T8MwEIZ3JP6DdUhs1A7QpErjVAipGwKawtDNTY4kYJ9D7Lbh33OdYHw/9N5z&#xA;xWpyVhxxDL0nDclMgUCqfdNTq+Ftu75ZgAjRUGOsJ9TwgwFW5eVFYfLGn2iDxyq2gkco5EZDF+OQ&#xA;SxnqDp0JMz8gcfbhR2ciy7GVzWhOPO6svFUqlc70xBc6M+Bjh/VXdXAagq3615fqfXu3+/RP2fP3&#xA;Ot3UVuvrq+lhCSLiFP/KcMZndCiZae8P1ARhNcyVYvSo4T7JEhDcSBcpO3t2snkGsizk/x/KXwAA&#xA;AP//AwBQSwECLQAUAAYACAAAACEAtoM4kv4AAADhAQAAEwAAAAAAAAAAAAAAAAAAAAAAW0NvbnRl&#xA;bnRfVHlwZXNdLnhtbFBLAQItABQABgAIAAAAIQA4/SH/1gAAAJQBAAALAAAAAAAAAAAAAAAAAC8B&#xA;AABfcmVscy8ucmVsc1BLAQItABQABgAIAAAAIQBkzcrdvgMAAMoLAAAOAAAAAAAAAAAAAAAAAC4C&#xA;AABkcnMvZTJvRG9jLnhtbFBLAQItABQABgAIAAAAIQCSA8N14AAAAAsBAAAPAAAAAAAAAAAAAAAA&#xA;ABgGAABkcnMvZG93bnJldi54bWxQSwUGAAAAAAQABADzAAAAJQcAAAAA&#xA;", Document.OfficeXmlNsUri);
            // formulas is emitted empty.
            XmlNode formulasNode = oXMLDocument.CreateElement("formulas", Document.VectorMarkupLanguageUri);
            // The VML path element holds the text rectangle and the connection points for the
            // outline above.
            XmlNode pathNode = oXMLDocument.CreateElement("path", Document.VectorMarkupLanguageUri);
            // The text rectangle covers the whole coordsize area, from 0,0 to 1181100,424461.
            pathNode.AppendNewAttribute(oXMLDocument, "textboxrect", "0,0,1181100,424461");
            pathNode.AppendNewAttribute(oXMLDocument, ConnectTypeAttribute, "custom", Document.OfficeXmlNsUri);
            // Six connection points are given, each as x,y pairs separated by semicolons, and
            // connectangles supplies one angle for each of them, so the two lists have to keep the
            // same count.
            pathNode.AppendNewAttribute(oXMLDocument, "connectlocs", "0,803;638175,803;1181100,803;1181100,372278;0,372278;0,803", Document.OfficeXmlNsUri);
            pathNode.AppendNewAttribute(oXMLDocument, "connectangles", "0,0,0,0,0,0", Document.OfficeXmlNsUri);
            
            // The stroke uses miter joins, taking the value from the MiterNode constant.
            XmlNode strokeNode = oXMLDocument.CreateElement(TextField.StrokeNode, Document.VectorMarkupLanguageUri);
            strokeNode.AppendNewAttribute(oXMLDocument, TextField.JoinStyleAttribute, TextField.MiterNode);


            // Inside this textbox the zero inset and the fit-to-text style size the shape around
            // its content.
            XmlNode textboxNode = oXMLDocument.CreateElement(TextField.TextboxNode, Document.VectorMarkupLanguageUri);

            // mso-next-textbox names the shape by the same strShapeId written as the shape id,
            // prefixed with #.
            textboxNode.AppendNewAttribute(oXMLDocument, TextField.StyleAttribute, "mso-next-textbox:#" + strShapeId + ";mso-fit-shape-to-text:t");
            textboxNode.AppendNewAttribute(oXMLDocument, TextField.InsetAttribute, "0,0,0,0");
            // txbxContent again takes the main Word namespace, as in CreateGraphicNode.
            XmlNode textboxContentNode = oXMLDocument.CreateElement(TextField.TextboxContentNode, Document.WordMainXmlNsUri);

            // anchorlock is an empty Office-word element, appended last under the shape.
            XmlNode anchorLockNode = oXMLDocument.CreateElement("anchorlock", Document.OfficeWordXmlNsUri);


            // Whitespace-only text counts as blank here. Text is dereferenced without a null
            // check, so this relies on Paragraph providing non-null Text.
            if (string.IsNullOrEmpty(TextContent.Text.Trim()))
            {
                // This changes TextContent itself, not a copy, so the Name stays as the paragraph
                // text after this call and on any later build. For example, Name "Price" with Text
                // "  " leaves Text equal to "Price".
                TextContent.Text = Name;
            }


            // The paragraph node is created after the fallback above, so it reflects the
            // substituted text.
            textboxContentNode.AppendChild(TextContent.CreateWordParagraphNode(oXMLDocument));

            textboxNode.AppendChild(textboxContentNode);
     
            // The shape's children are appended in the order stroke, formulas, path, textbox,
            // anchorlock.
            shapeNode.AppendChild(strokeNode);
            shapeNode.AppendChild(formulasNode);
            shapeNode.AppendChild(pathNode);
            shapeNode.AppendChild(textboxNode);
            shapeNode.AppendChild(anchorLockNode);
            pictureNode.AppendChild(shapeNode);
            return pictureNode;
        }

        /// <summary>
        /// Builds the VML shape used in the Fallback branch: an absolutely positioned 91pt by
        /// 14.15pt box whose id is Name and whose type is Id. It contains a textbox with the
        /// paragraph, plus an Office-word wrap element with square wrapping anchored to the line.
        /// </summary>
        private XmlNode CreateShapeNode(XmlDocument oXMLDocument)
        {
            XmlNode shapeNode = oXMLDocument.CreateElement(TextField.ShapeNode, Document.VectorMarkupLanguageUri);
            shapeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.IdAttribute));
            // Name is used as the element id, so an empty Name gives an empty id.
            shapeNode.Attributes[TextField.IdAttribute].Value = Name;
            shapeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.StyleAttribute));
            shapeNode.Attributes[TextField.StyleAttribute].Value = "position:absolute;margin-left:0;margin-top:0;width:91pt;height:14.15pt;z-index:251660288;visibility:visible;mso-wrap-style:none;mso-width-percent:0;mso-height-percent:0;mso-wrap-distance-left:0;mso-wrap-distance-top:0;mso-wrap-distance-right:0;mso-wrap-distance-bottom:0;mso-position-horizontal:left;mso-position-horizontal-relative:text;mso-position-vertical:top;mso-position-vertical-relative:line;mso-width-percent:0;mso-height-percent:0;mso-width-relative:margin;mso-height-relative:margin;v-text-anchor:top";
            // The namespaced attribute has no prefix, so its Name is just "spid" and the indexer
            // on the next line still finds it.
            shapeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.SpidAttribute, Document.OfficeXmlNsUri));
            // Unlike CreatePict, the spid here is a fixed value and does not follow Id, so every
            // fallback shape gets the same one.
            shapeNode.Attributes[TextField.SpidAttribute].Value = "_x0000_s1026";
            shapeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.FillColorArrtibute));

            // The fill colour matches the one CreatePict writes but carries an extra bracketed
            // value after it.
            shapeNode.Attributes[TextField.FillColorArrtibute].Value = "#d8d8d8 [2732]";

            shapeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.StrokedAttribute));
            shapeNode.Attributes[TextField.StrokedAttribute].Value = "f";
            shapeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.StrokeWeightAttribute));
            shapeNode.Attributes[TextField.StrokeWeightAttribute].Value = "0";
            // type carries Id, the same value CreateShapeTypeNode writes as the shapetype id,
            // which links this shape to that shapetype.
            shapeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.TypeAttribute));
            shapeNode.Attributes[TextField.TypeAttribute].Value = Id.ToString();

            // Zero insets on every side, matching the VML textbox in CreatePict.
            XmlNode textboxNode = oXMLDocument.CreateElement(TextField.TextboxNode, Document.VectorMarkupLanguageUri);
            textboxNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.InsetAttribute));
            textboxNode.Attributes[TextField.InsetAttribute].Value = "0,0,0,0";

            XmlNode textBoxContentNode = oXMLDocument.CreateElement(TextField.TextboxContentNode, Document.WordMainXmlNsUri);
            // The wrap element is in the Office-word namespace and is a sibling of the textbox,
            // not a child of it.
            XmlNode wrappingNode = oXMLDocument.CreateElement(TextField.WrapNode, Document.OfficeWordXmlNsUri);
            wrappingNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.TypeAttribute));
            wrappingNode.Attributes[TextField.TypeAttribute].Value = "square";
            wrappingNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.AnchoryAttribute));
            wrappingNode.Attributes[TextField.AnchoryAttribute].Value = "line";


            // Gets its own paragraph node from TextContent. Unlike CreatePict, this path does not
            // substitute Name for blank text.
            textBoxContentNode.AppendChild(TextContent.CreateWordParagraphNode(oXMLDocument));
            textboxNode.AppendChild(textBoxContentNode);

            // The textbox is appended before wrap, and these are the only two children.
            shapeNode.AppendChild(textboxNode);
            shapeNode.AppendChild(wrappingNode);

            return shapeNode;
        }

        /// <summary>
        /// Builds the VML shapetype that the fallback shape refers to through its type attribute.
        /// It carries Id as its id, a 21600 by 21600 coordinate space, a fixed path in that space,
        /// miter-joined strokes, and a path child with gradient shaping enabled and rect
        /// connections.
        /// </summary>
        private XmlNode CreateShapeTypeNode(XmlDocument oXMLDocument)
        {
            XmlNode pathNode;
            XmlNode shapeTypeNode = oXMLDocument.CreateElement(TextField.ShapeTypeNode, Document.VectorMarkupLanguageUri);
            shapeTypeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.IdAttribute));
            // Must equal the shape's type value from CreateShapeNode; both read Id, so they stay
            // in step as long as Id does not change between the two calls.
            shapeTypeNode.Attributes[TextField.IdAttribute].Value = Id.ToString();
            shapeTypeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.CoordinateSizeAttribute));
            // The path attribute below is written in this 21600 by 21600 space.
            shapeTypeNode.Attributes[TextField.CoordinateSizeAttribute].Value = "21600,21600";
            shapeTypeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.SptAttribute, Document.OfficeXmlNsUri));
            // spt goes in the Office namespace, like spid on the shapes.
            shapeTypeNode.Attributes[TextField.SptAttribute].Value = "202";
            // Uses the PathNode constant as an attribute name; the same constant later names the
            // child path element.
            shapeTypeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.PathNode));
            shapeTypeNode.Attributes[TextField.PathNode].Value = "m,l,21600r21600,l21600,xe";
            XmlNode strokeNode = oXMLDocument.CreateElement(TextField.StrokeNode, Document.VectorMarkupLanguageUri);
            strokeNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.JoinStyleAttribute));
            strokeNode.Attributes[TextField.JoinStyleAttribute].Value = TextField.MiterNode;
            
            // The element was declared at the top without a value and is only created here, after
            // the stroke.
            pathNode = oXMLDocument.CreateElement(TextField.PathNode, Document.VectorMarkupLanguageUri);
            pathNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.GradientShapeOkAttribute));
            pathNode.Attributes[TextField.GradientShapeOkAttribute].Value = "t";

            // connecttype is an Office-namespace attribute, looked up on the next line by its
            // unprefixed name.
            pathNode.Attributes.Append(oXMLDocument.CreateAttribute(TextField.ConnectTypeAttribute, Document.OfficeXmlNsUri));
            pathNode.Attributes[TextField.ConnectTypeAttribute].Value = "rect";

            // stroke comes before path, the same child order CreatePict uses for these two.
            shapeTypeNode.AppendChild(strokeNode);
            shapeTypeNode.AppendChild(pathNode);
            return shapeTypeNode;
        }
    }
}
