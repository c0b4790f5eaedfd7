/*
 * Converts drawn shapes, which hold live GDI+ objects, into plain [Serializable] data and back, so
 * strokes can be stored for undo, redo and saving. convert_IWBShape_to_IWBShape_Serializable
 * copies the plain fields and wraps each path, pen and brush in GraphicsPathData, PenData and
 * SolidBrushData. convert_IWBShape_Serializable_to_IWBShape reverses this through their static Get
 * methods. DrawAction pairs one converted shape with its UndoRedoAction, and DrawActionSet
 * collects those pairs, while UndoRedo and UndoRedoList hold unconverted shapes for the in-memory
 * undo and redo stacks.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Drawing2D;

using System.Xml.Serialization;




namespace iwb
{
    /// <summary>
    /// Top-level container. The XmlArray attributes make DrawActionList appear as a DrawActionList
    /// element holding one DrawAction element per entry.
    /// </summary>
    [Serializable()]
    public class DrawActionSet
    {
        [XmlArray("DrawActionList")]
        [XmlArrayItem(typeof(DrawAction), ElementName = "DrawAction")]
        public List<DrawAction> DrawActionList { get; set; }

        /// <summary>
        /// An array of separate action lists kept beside DrawActionList; nothing in this class
        /// fixes its length.
        /// </summary>
        public List<DrawAction>[] MultiPenDrawActionList { get; set; }

        /// <summary>
        /// Typed as object[], so any serializer that writes it must handle each element's runtime
        /// type.
        /// </summary>
        public object[] MultiPenFrameBgImage { get; set; }
    }

    /// <summary>
    /// XmlRoot names the element DrawActionSet when a single DrawAction is serialized as the root
    /// object.
    /// </summary>
    [Serializable()]
    [XmlRoot("DrawActionSet")]
    public class DrawAction
    {
        /// <summary>
        /// Property1 carries the converted shape and Property2 the undo or redo action applied to
        /// it.
        /// </summary>
        public IWBShape_Serializable Property1 { get; set; }
        public UndoRedoAction Property2 { get; set; }
    }

    [Serializable()]
    public class IWBShape_Serializable
    {
        public GraphicsPathData DrawingPath { get; set; }
        public PenData DrawingPen { get; set; }
        public SolidBrushData DrawingBrush { get; set; }

        public List<GraphicsPathData> ListGP { get; set; }

        public DRAWING_MODE DrawingMode { get; set; }
        public PAINT_MODE PaintMode { get; set; }

        public Bitmap DrawingImage { get; set; }
        public Point ImgLocation { get; set; }

        public DRAW_SIZE_TYPE Draw_size_type { get; set; }
    
        
        /// <summary>
        /// Builds the storable copy. Value fields are copied directly, and each reference member is
        /// converted only when it is non-null, so a null path, pen, brush, image or list stays null
        /// in the result. ListGP becomes a new list with one GraphicsPathData per path, in the same
        /// order. A clear record has no shape: null stays null.
        /// </summary>
        public static IWBShape_Serializable convert_IWBShape_to_IWBShape_Serializable(IWBShape iwbShape)
        {
            if(iwbShape == null) return null;
            IWBShape_Serializable iwbShape_Serializable = new IWBShape_Serializable();
            
            iwbShape_Serializable.DrawingMode = iwbShape.DrawingMode;
            
            iwbShape_Serializable.PaintMode = iwbShape.PaintMode;

            if(iwbShape.DrawingImage != null)
            {
                iwbShape_Serializable.DrawingImage = iwbShape.DrawingImage;
            }
            
            iwbShape_Serializable.ImgLocation = iwbShape.ImgLocation;

            iwbShape_Serializable.Draw_size_type = iwbShape.Draw_size_type;
                

            if(iwbShape.DrawingPath != null)
            {
                iwbShape_Serializable.DrawingPath = new GraphicsPathData(iwbShape.DrawingPath);
            }
            
            if(iwbShape.DrawingPen != null)
            {
                iwbShape_Serializable.DrawingPen = new PenData(iwbShape.DrawingPen);
            }

            if(iwbShape.DrawingBrush != null)
            {
                iwbShape_Serializable.DrawingBrush = new SolidBrushData(iwbShape.DrawingBrush);
            }

            if(iwbShape.ListGP != null)
            {
                List<GraphicsPathData> listGPD = new List<GraphicsPathData>();
                for(int i = 0; i < iwbShape.ListGP.Count; i++)
                {
                    listGPD.Add(new GraphicsPathData(iwbShape.ListGP[i]));
                }

                iwbShape_Serializable.ListGP = listGPD;
            }
                    
                    

            return iwbShape_Serializable;
        }

        /// <summary>
        /// Does the inverse of the method above. It creates a fresh IWBShape and builds a new
        /// GraphicsPath, Pen and SolidBrush from each stored record, again skipping null members.
        /// Every call allocates new GDI+ objects, and the returned shape then holds them.
        /// </summary>
        public static IWBShape convert_IWBShape_Serializable_to_IWBShape(IWBShape_Serializable iwbShape_Serializable)
        {
            if(iwbShape_Serializable == null) return null;
            IWBShape iwbShape = new IWBShape();

            iwbShape.DrawingMode = iwbShape_Serializable.DrawingMode;

            iwbShape.PaintMode = iwbShape_Serializable.PaintMode;

            if(iwbShape_Serializable.DrawingImage != null)
            {
                iwbShape.DrawingImage = iwbShape_Serializable.DrawingImage;
            }

            iwbShape.ImgLocation = iwbShape_Serializable.ImgLocation;

            iwbShape.Draw_size_type = iwbShape_Serializable.Draw_size_type;
                
            
            if(iwbShape_Serializable.DrawingPath != null)
            {
                iwbShape.DrawingPath = GraphicsPathData.GetGraphicsPath(iwbShape_Serializable.DrawingPath);
            }

            if(iwbShape_Serializable.DrawingPen != null)
            {
                iwbShape.DrawingPen = PenData.GetPen(iwbShape_Serializable.DrawingPen);
            }

            if(iwbShape_Serializable.DrawingBrush != null)
            {
                iwbShape.DrawingBrush = SolidBrushData.GetSolidBrush(iwbShape_Serializable.DrawingBrush);
            }
                    

            if(iwbShape_Serializable.ListGP != null)
            {
                List<GraphicsPath> listGP = new List<GraphicsPath>();
                for(int i = 0; i < iwbShape_Serializable.ListGP.Count; i++)
                {
                    listGP.Add(GraphicsPathData.GetGraphicsPath(iwbShape_Serializable.ListGP[i]));
                }
                iwbShape.ListGP = listGP;
            }

            return iwbShape;
        }

    }

    /// <summary>
    /// Stores a path as its point array, point-type array and fill mode, which are the three inputs
    /// GraphicsPath's constructor needs to rebuild it. The fields are private with no properties,
    /// so only serialization that stores fields carries them.
    /// </summary>
    [Serializable()]
    public class GraphicsPathData
    {
        byte[] types;
        PointF[] points;
        FillMode fillMode;

        public GraphicsPathData(GraphicsPath gp)
        {
            // PathTypes and PathPoints are read from the same path, so both arrays have one entry
            // per point, which the rebuilding constructor requires.
            this.types = gp.PathTypes;
            this.points = gp.PathPoints;
            this.fillMode = gp.FillMode;
        }

        public static GraphicsPath GetGraphicsPath(GraphicsPathData gpd)
        {
            return new GraphicsPath(gpd.points, gpd.types,gpd.fillMode);
        }

        
    }

    /// <summary>
    /// Keeps only a pen's colour, width and alignment. Dash style, joins, caps and transforms are
    /// not stored.
    /// </summary>
    [Serializable()]
    public class PenData
    {
        Color m_color;        
        float m_width;
        PenAlignment m_pen_aligmnment;
                
        public PenData(Pen pen)
        {
            m_color = pen.Color;
            m_width = pen.Width;
            m_pen_aligmnment = pen.Alignment;
            
        }

        /// <summary>
        /// Rebuilds the pen with round start and end caps every time, whatever caps the original
        /// pen had. For example, a 5-wide red pen with flat caps round-trips to a 5-wide red pen
        /// with round ends.
        /// </summary>
        public static Pen GetPen(PenData p)
        {
            return new Pen(p.m_color, p.m_width) 
            {
                StartCap = System.Drawing.Drawing2D.LineCap.Round, 
                EndCap = System.Drawing.Drawing2D.LineCap.Round, 
                Alignment = p.m_pen_aligmnment
            };
        }
    }

    /// <summary>
    /// Keeps only the brush colour.
    /// </summary>
    [Serializable()]
    public class SolidBrushData
    {
        Color m_color;

        public SolidBrushData(SolidBrush solidBrush)
        {
            m_color = solidBrush.Color;
        }

        public static SolidBrush GetSolidBrush(SolidBrushData sbd)
        {
            return new SolidBrush(sbd.m_color);
        }
    }

    /// <summary>
    /// Record of one undoable step: the live shape and its action. Both are fixed in the
    /// constructor and exposed read-only.
    /// </summary>
    [Serializable()]
    public class UndoRedo
    {
        private IWBShape _iwbShape;
        private UndoRedoAction _action;
        public IWBShape DrawingShape { get { return _iwbShape; } }
        public UndoRedoAction MyAction { get { return _action; } }

        public UndoRedo(IWBShape shape, UndoRedoAction action)
        {
            _iwbShape = shape;
            _action = action;
        }
    }

    /// <summary>
    /// Holds a pair of undo and redo lists of UndoRedo records. Both lists are created by field
    /// initializers, which run before either constructor body, so the seeding Add never sees null.
    /// Undo can be replaced through its setter, but Redo always returns the same list instance, so
    /// callers change it only through its contents.
    /// </summary>
    [Serializable()]
    class UndoRedoList
    {
        public List<UndoRedo> Undo { get { return _undoList; } set { _undoList = value; } }
        public List<UndoRedo> Redo { get { return _redoList; } }

        private List<UndoRedo> _undoList = new List<UndoRedo>();
        private List<UndoRedo> _redoList = new List<UndoRedo>();

        public UndoRedoList(UndoRedo undo)
        {
            _undoList.Add(undo);
        }

        public UndoRedoList()
        {

        }
    }
}
