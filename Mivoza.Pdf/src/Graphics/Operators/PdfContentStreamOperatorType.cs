namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Defines the PDF content stream operator type.
	/// </summary>
	public enum PdfContentStreamOperatorType
	{
		/// <summary>close &amp; fill &amp; stroke path using nonzero winding rule</summary>
		CloseFillNonZeroStroke = 'b',
		/// <summary>fill &amp; stroke path using nonzero winding rule</summary>
		FillNonZeroStroke = 'B',
		/// <summary>close &amp; fill &amp; stroke path using even odd rule</summary>
		CloseFillEvenOddStroke = ('b' << 8) | '*',
		/// <summary>fill &amp; stroke path using even odd rule</summary>
		FillEvenOddStroke = ('B' << 8) | '*',
		/// <summary>markedContentStart with property list</summary>
		BeginMarkedContentPropertyList = ('B' << 16) | ('D' << 8) | 'C',
		/// <summary>inline image</summary>
		BeginImage = ('B' << 8) | 'I',
		/// <summary>markedContentStart</summary>
		BeginMarkedContent = ('B' << 16) | ('M' << 8) | 'C',
		/// <summary>beginText</summary>
		BeginText = ('B' << 8) | 'T',
		/// <summary>beginIgnoreUndef</summary>
		BeginCompatibilitySection = ('B' << 8) | 'X',
		/// <summary>curveTo</summary>
		CCurveTo = 'c',
		/// <summary>concat</summary>
		ConcatenateMatrix = ('c' << 8) | 'm',
		/// <summary>setFillColorSpace</summary>
		SetFillColorSpace = ('c' << 8) | 's',
		/// <summary>setStrokeColorSpace</summary>
		SetStrokeColorSpace = ('C' << 8) | 'S',
		/// <summary>setDash</summary>
		SetLineDashPattern = 'd',
		/// <summary>setCacheDevice</summary>
		SetType3GlyphWidth = ('d' << 8) | '0',
		/// <summary>setCacheDevice</summary>
		SetType3GlyphWidthAndBoundingBox = ('d' << 8) | '1',
		/// <summary>invokeXObject</summary>
		DisplayXObject = ('D' << 8) | 'o',
		/// <summary>markedContentPoint</summary>
		DefineMarkedContentPropertyList = ('D' << 8) | 'P',
		/// <summary>im image</summary>
		EndImage = ('E' << 8) | 'I',
		/// <summary>markedContentEnd</summary>
		EndMarkedContent = ('E' << 16) | ('M' << 8) | 'C',
		/// <summary>endText</summary>
		EndText = ('E' << 8) | 'T',
		/// <summary>endIgnoreUndef</summary>
		EndCompatibilitySection = ('E' << 8) | 'X',
		/// <summary>fillStroke with non zero fill rule</summary>
		FillNonZero = 'f',
		/// <summary>fillStroke with non zero fill rule</summary>
		FillNonZero2 = 'F',
		/// <summary>fillStroke with even odd fill rule</summary>
		FillOddEven = ('f' << 8) | '*',

		/// <summary>setFillGray</summary>
		SetGrayFill = 'g',
		/// <summary>setStrokeGray</summary>
		SetGrayStroke = 'G',
		/// <summary>extendedGraphicsState</summary>
		SetGraphicsState = ('g' << 8) | 's',
		/// <summary>closePath</summary>
		CloseSubpath = 'h',
		/// <summary>setFlatness</summary>
		SetFlatnessTolerance = 'i',
		/// <summary>id data image</summary>
		BeginImageData = ('I' << 8) | 'D',
		/// <summary>setLineJoin</summary>
		SetLineJoin = 'j',
		/// <summary>setLineCap</summary>
		SetLineCap = 'J',
		/// <summary>setFillCMYKColor</summary>
		SetCmykFill = 'k',
		/// <summary>setStrokeCMYKColor</summary>
		SetCmykStroke = 'K',
		/// <summary>lineTo</summary>
		LineTo = 'l',
		/// <summary>moveTo</summary>
		MoveTo = 'm',
		/// <summary>setMiterLimit</summary>
		SetMiterLimit = 'M',
		/// <summary>markedContentPoint with property</summary>
		DefineMarkedContent = ('M' << 8) | 'P',
		/// <summary>endPath without fill or stroke</summary>
		EndPath = 'n',
		/// <summary>save</summary>
		SaveGraphicsState = 'q',
		/// <summary>restore</summary>
		RestoreGraphicsState = 'Q',
		/// <summary>appendRectangle</summary>
		Rectangle = ('r' << 8) | 'e',
		/// <summary>setFillRGBColor</summary>
		SetRgbFill = ('r' << 8) | 'g',
		/// <summary>setStrokeRGBColor</summary>
		SetRgbStroke = ('R' << 8) | 'G',
		/// <summary>setRenderingIntent</summary>
		SetRenderingIntent = ('r' << 8) | 'i',

		/// <summary>closeAndStroke</summary>
		CloseStroke = 's',
		/// <summary>stroke</summary>
		Stroke = 'S',
		/// <summary>setFillColor</summary>
		SetFillColor = ('s' << 8) | 'c',
		/// <summary>setStrokeColor</summary>
		SetStrokeColor = ('S' << 8) | 'C',
		/// <summary>setFillColorN</summary>
		SetFillColorN = ('s' << 16) | ('c' << 8) | 'n',
		/// <summary>setStrokeColorN</summary>
		SetStrokeColorN = ('S' << 16) | ('C' << 8) | 'N',
		/// <summary>shadingFill</summary>
		SetShading = ('s' << 8) | 'h',

		/// <summary>move to start of next text line</summary>
		MoveStartNextTextLine = ('T' << 8) | '*',
		/// <summary>setCharSpacing</summary>
		SetCharacterSpacing = ('T' << 8) | 'c',
		/// <summary>moveText</summary>
		MoveTextPosition = ('T' << 8) | 'd',
		/// <summary>moveText and set leading</summary>
		MoveTextPositionSetLeading = ('T' << 8) | 'D',
		/// <summary>setFontAndSize</summary>
		SetTextFontAndSize = ('T' << 8) | 'f',
		/// <summary>showText</summary>
		ShowText = ('T' << 8) | 'j',
		/// <summary>showtext with mode handeler</summary>
		ShowText2 = ('T' << 8) | 'J',
		/// <summary>set text leading to !x!</summary>
		SetTextLeading = ('T' << 8) | 'L',
		/// <summary>setTextMatrix</summary>
		SetTextMatrix = ('T' << 8) | 'm',
		/// <summary>setTextMode</summary>
		SetTextRendering = ('T' << 8) | 'r',
		/// <summary>text rise</summary>
		SetTextRise = ('T' << 8) | 's',
		/// <summary>set word spacing</summary>
		SetWordSpacing = ('T' << 8) | 'w',
		/// <summary>set horizontal scalling</summary>
		SetTextHorizontalScaling = ('T' << 8) | 'z',

		/// <summary>vertical curve</summary>
		VCurveTo = 'v',
		/// <summary>setLineWidth</summary>
		SetLineWidth = 'w',

		/// <summary>clip with non zero fill rule</summary>
		SetClipNonZero = 'W',
		/// <summary>clip with even odd fill rule</summary>
		SetClipEvenOdd = ('W' << 8) | '*',

		/// <summary>vertical curve</summary>
		YCurveTo = 'y',

		/// <summary>text show</summary>
		ShowText3 = '\'',
		/// <summary>text show with word and char spacing</summary>
		ShowText4 = '"',

		// The operators under their content stream spellings.
		q = SaveGraphicsState,
		Q = RestoreGraphicsState,
		gs = SetGraphicsState,
		CS = SetStrokeColorSpace,
		cs = SetFillColorSpace,
		SC = SetStrokeColor,
		SCN = SetStrokeColorN,
		sc = SetFillColor,
		scn = SetFillColorN,
		RG = SetRgbStroke,
		rg = SetRgbFill,
		K = SetCmykStroke,
		k = SetCmykFill,
		G = SetGrayStroke,
		g = SetGrayFill,
		cm = ConcatenateMatrix,
		m = MoveTo,
		l = LineTo,
		re = Rectangle,
		c = CCurveTo,
		v = VCurveTo,
		y = YCurveTo,
		h = CloseSubpath,
		n = EndPath,
		w = SetLineWidth,
		j = SetLineJoin,
		J = SetLineCap,
		d = SetLineDashPattern,
		S = Stroke,
		s = CloseStroke,
		f = FillNonZero,
		F = FillNonZero2,
		fStar = FillOddEven,
		b = CloseFillNonZeroStroke,
		bStar = CloseFillEvenOddStroke,
		B = FillNonZeroStroke,
		BStar = FillEvenOddStroke,
		W = SetClipNonZero,
		WStar = SetClipEvenOdd,
		sh = SetShading,
		Do = DisplayXObject,
		BI = BeginImage,
		BT = BeginText,
		Tm = SetTextMatrix,
		Tr = SetTextRendering,
		Tz = SetTextHorizontalScaling,
		Ts = SetTextRise,
		Tc = SetCharacterSpacing,
		Tw = SetWordSpacing,
		TL = SetTextLeading,
		Td = MoveTextPosition,
		TD = MoveTextPositionSetLeading,
		TStar = MoveStartNextTextLine,
		Tf = SetTextFontAndSize,
		Tj = ShowText,
		TJ = ShowText2,
		Quote = ShowText3,
		DoubleQuote = ShowText4,
	}
}
