using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents PDF flow document.
    /// </summary>
	public class PdfFlowDocument : PdfDocument
	{
		/// <summary>
		/// All pages are held by this fixed document; the flow document only tracks the page being
		/// filled and forwards document-level properties to it.
		/// </summary>
		PdfFixedDocument _fixedDocument;

		PdfFlowDocumentDefaults _documentDefaults;
		PdfFlowPageDefaults _pageDefaults;

		PdfPage _currentPage;
		/// <summary>
		/// True once the current page has been closed, so CloseCurrentPage, StartNewPage and Save
		/// do not raise PageCompleted or compress the same page twice.
		/// </summary>
		bool _currentPageReset;
		/// <summary>
		/// Y coordinate where the next content is placed on the current page; it grows downward
		/// from the top margin as content is drawn.
		/// </summary>
		double _verticalTop;

		/// <summary>
		/// Every heading added so far, in document order; numbering, parent lookup and the table of
		/// contents all read from this list.
		/// </summary>
		List<PdfFlowHeadingContent> _lastHeadingContent;

		EventHandler<PdfFlowPageCreatedEventArgs> _pageCreatedHandler;

		EventHandler<PdfFlowPageEventArgs> _pageCompletedHandler;

		EventHandler<PdfFlowContentDrawEventArgs> _beforeFlowContentDraw;
		EventHandler<PdfFlowContentDrawEventArgs> _afterFlowContentDraw;

		PdfFlowDocumentHeadersFooters _headersFooters;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocument class.
		/// </summary>
		public PdfFlowDocument()
			: this(new PdfFlowDocumentDefaults())
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocument class with the specified document defaults.
		/// </summary>
		public PdfFlowDocument(PdfFlowDocumentDefaults documentDefaults)
		{
			if (documentDefaults == null)
			{
				throw new ArgumentNullException("documentDefaults cannot be null");
			}

			_documentDefaults = documentDefaults;

			_fixedDocument = new PdfFixedDocument();

			// Per-page copy of the document page defaults, so a PageCreated handler can change
			// margins for one page without touching the document defaults.
			_pageDefaults = new PdfFlowPageDefaults(documentDefaults.PageDefaults);
			_lastHeadingContent = new List<PdfFlowHeadingContent>();

			_headersFooters = new PdfFlowDocumentHeadersFooters();
		}

		#endregion

		#region Private properties

		private double CurrentPageContentsAreaWidth
		{
			get { return _currentPage.Width - _pageDefaults.Margins.Left - _pageDefaults.Margins.Right; }
		}

		private double CurrentPageContentsAreaHeight
		{
			// Height left below the current vertical position, e.g. page 792, top 100, bottom
			// margin 72 gives 620.
			get { return _currentPage.Height - _verticalTop - _pageDefaults.Margins.Bottom; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Represents an event method that is called when a new PDF page is created.
		/// </summary>
		public event EventHandler<PdfFlowPageCreatedEventArgs> PageCreated
		{
			add
			{
				// Lock-free subscribe: retry until no other thread has replaced the handler
				// between the read and the compare-exchange.
				while (true)
				{
					EventHandler<PdfFlowPageCreatedEventArgs> comparand = _pageCreatedHandler;

					EventHandler<PdfFlowPageCreatedEventArgs> combined = (EventHandler<PdfFlowPageCreatedEventArgs>)Delegate.Combine(comparand, value);

					if ((object)Interlocked.CompareExchange(ref _pageCreatedHandler, combined, comparand) == (object)(comparand))
					{
						return;
					}
				}
			}
			remove
			{
				while (true)
				{
					EventHandler<PdfFlowPageCreatedEventArgs> comparand = _pageCreatedHandler;

					EventHandler<PdfFlowPageCreatedEventArgs> removed = (EventHandler<PdfFlowPageCreatedEventArgs>)Delegate.Remove(comparand, value);

					if ((object)Interlocked.CompareExchange(ref _pageCreatedHandler, removed, comparand) == (object)(comparand))
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Represents an event method that is called when a PDF page is completed.
		/// </summary>
		public event EventHandler<PdfFlowPageEventArgs> PageCompleted
		{
			add
			{
				while (true)
				{
					EventHandler<PdfFlowPageEventArgs> comparand = _pageCompletedHandler;

					EventHandler<PdfFlowPageEventArgs> combined = (EventHandler<PdfFlowPageEventArgs>)Delegate.Combine(comparand, value);

					if ((object)Interlocked.CompareExchange(ref _pageCompletedHandler, combined, comparand) == (object)(comparand))
					{
						return;
					}
				}
			}
			remove
			{
				while (true)
				{
					EventHandler<PdfFlowPageEventArgs> comparand = _pageCompletedHandler;

					EventHandler<PdfFlowPageEventArgs> removed = (EventHandler<PdfFlowPageEventArgs>)Delegate.Remove(comparand, value);

					if ((object)Interlocked.CompareExchange(ref _pageCompletedHandler, removed, comparand) == (object)(comparand))
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Represents an event method that is called before a content is drawn on PDF page.
		/// </summary>
		public event EventHandler<PdfFlowContentDrawEventArgs> BeforeContentDraw
		{
			add
			{
				while (true)
				{
					EventHandler<PdfFlowContentDrawEventArgs> comparand = _beforeFlowContentDraw;

					EventHandler<PdfFlowContentDrawEventArgs> combined = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Combine(comparand, value);

					if ((object)Interlocked.CompareExchange(ref _beforeFlowContentDraw, combined, comparand) == (object)(comparand))
					{
						return;
					}
				}
			}
			remove
			{
				while (true)
				{
					EventHandler<PdfFlowContentDrawEventArgs> comparand = _beforeFlowContentDraw;

					EventHandler<PdfFlowContentDrawEventArgs> removed = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Remove(comparand, value);

					if ((object)Interlocked.CompareExchange(ref _beforeFlowContentDraw, removed, comparand) == (object)(comparand))
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Represents an event method that is called after a content is drawn on PDF page.
		/// </summary>
		public event EventHandler<PdfFlowContentDrawEventArgs> AfterContentDraw
		{
			add
			{
				while (true)
				{
					EventHandler<PdfFlowContentDrawEventArgs> comparand = _afterFlowContentDraw;

					EventHandler<PdfFlowContentDrawEventArgs> combined = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Combine(comparand, value);

					if ((object)Interlocked.CompareExchange(ref _afterFlowContentDraw, combined, comparand) == (object)(comparand))
					{
						return;
					}
				}
			}
			remove
			{
				while (true)
				{
					EventHandler<PdfFlowContentDrawEventArgs> comparand = _afterFlowContentDraw;

					EventHandler<PdfFlowContentDrawEventArgs> removed = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Remove(comparand, value);

					if ((object)Interlocked.CompareExchange(ref _afterFlowContentDraw, removed, comparand) == (object)(comparand))
					{
						return;
					}
				}
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets PDF version.
		/// </summary>
		public PdfVersion PdfVersion
		{
			get { return _fixedDocument.PdfVersion; }
			set { _fixedDocument.PdfVersion = value; }
		}


		/// <summary>
		/// Gets or sets PDF version extension for developer.
		/// </summary>
		public PdfVersionExtension VersionExtension
        {
            get { return _fixedDocument.VersionExtension; }
            set { _fixedDocument.VersionExtension = value; }
        }

		/// <summary>
		/// Gets document outline (bookmarks).
		/// </summary>
		public PdfOutlineItemCollection Outline
		{
			get { return _fixedDocument.Outline; }
		}

		/// <summary>
		/// Gets JavaScript blocks.
		/// </summary>
		public PdfJavaScriptBlockCollection JavaScriptBlocks
		{
			get { return _fixedDocument.JavaScriptBlocks; }
		}

		/// <summary>
		/// Gets file attachments.
		/// </summary>
		public PdfDocumentFileAttachmentCollection FileAttachments
		{
			get { return _fixedDocument.FileAttachments; }
		}

		/// <summary>
		/// Gets output intents.
		/// </summary>
		public PdfOutputIntentCollection OutputIntents
		{
			get { return _fixedDocument.OutputIntents; }
			set { _fixedDocument.OutputIntents = value; }
		}

		/// <summary>
		/// Gets page labeling ranges.
		/// </summary>
		public PdfPageLabelingRangeCollection PageLabelingRanges
		{
			get { return _fixedDocument.PageLabelingRanges; }
		}

		/// <summary>
		/// Gets or sets XML metadata.
		/// </summary>
		public PdfXmpMetadata XmpMetadata
		{
			get { return _fixedDocument.XmpMetadata; }
			set { _fixedDocument.XmpMetadata = value; }
		}


		/// <summary>
		/// Gets or sets the document action that is initiated when the document is opened.
		/// </summary>
		public PdfAction OpenAction
		{
			get { return _fixedDocument.OpenAction; }
			set { _fixedDocument.OpenAction = value; }
		}

		/// <summary>
		/// Gets or sets JavaScript action that is initiated before the document is closed.
		/// </summary>
		public PdfJavaScriptAction BeforeCloseAction
		{
			get { return _fixedDocument.BeforeCloseAction; }
			set { _fixedDocument.BeforeCloseAction = value; }
		}

		/// <summary>
		/// Gets or sets JavaScript action that is initiated before the document is saved.
		/// </summary>
		public PdfJavaScriptAction BeforeSaveAction
		{
			get { return _fixedDocument.BeforeSaveAction; }
			set { _fixedDocument.BeforeSaveAction = value; }
		}

		/// <summary>
		/// Gets or sets JavaScript action that is initiated after the document is saved.
		/// </summary>
		public PdfJavaScriptAction AfterSaveAction
		{
			get { return _fixedDocument.AfterSaveAction; }
			set { _fixedDocument.AfterSaveAction = value; }
		}

		/// <summary>
		/// Gets or sets JavaScript action that is initiated before the document is printed.
		/// </summary>
		public PdfJavaScriptAction BeforePrintAction
		{
			get { return _fixedDocument.BeforePrintAction; }
			set { _fixedDocument.BeforePrintAction = value; }
		}

		/// <summary>
		/// Gets or sets JavaScript action that is initiated after the document is printed.
		/// </summary>
		public PdfJavaScriptAction AfterPrintAction
		{
			get { return _fixedDocument.AfterPrintAction; }
			set { _fixedDocument.AfterPrintAction = value; }
		}

		/// <summary>
		/// Gets or sets instance of PdfDocumentInformation which represents common metadata for PDF document like Title, Subject, etc.
		/// </summary>
		public PdfDocumentInformation DocumentInformation
		{
			get { return _fixedDocument.DocumentInformation; }
			set { _fixedDocument.DocumentInformation = value; }
		}

		/// <summary>
		/// Gets or sets the preferences that control viewer application's user interface.
		/// </summary>
		public PdfViewerPreferences ViewerPreferences
		{
			get { return _fixedDocument.ViewerPreferences; }
			set { _fixedDocument.ViewerPreferences = value; }
		}

		/// <summary>
		/// Gets or sets the page mode - how the document should be displayed in PDF viewer application when opened.
		/// </summary>
		public PdfDisplayMode DisplayMode
		{
			get { return _fixedDocument.DisplayMode; }
			set { _fixedDocument.DisplayMode = value; }
		}

		/// <summary>
		/// Gets or sets the page layout - the general layout of the pages when a document is displayed in PDF viewer application.
		/// </summary>
		public PdfPageLayout PageLayout
		{
			get { return _fixedDocument.PageLayout; }
			set { _fixedDocument.PageLayout = value; }
		}

		/// <summary>
		/// Gets headers and footers.
		/// </summary>
		public PdfFlowDocumentHeadersFooters HeadersFooters
		{
			get { return _headersFooters; }
		}

		#endregion

		#region Private methods

		private void StartNewPageInner(int index)
		{
			// A fresh copy per page discards any margin or size changes a handler made on the
			// previous page.
			_pageDefaults = new PdfFlowPageDefaults(_documentDefaults.PageDefaults);

			_currentPage = new PdfPage();

			// Inserting at an index, not appending, lets TOC pages and continuation pages be
			// placed mid-document.
			_fixedDocument.Pages.Insert(index, _currentPage);

			_currentPage.Width = _pageDefaults.Width;
			_currentPage.Height = _pageDefaults.Height;
			_currentPage.Rotation = _pageDefaults.Rotation;

			if (_pageCreatedHandler != null)
			{
				double origWidth = _currentPage.Width,
					origHeight = _currentPage.Height;

				int origRotation = _currentPage.Rotation;

				PdfFlowPageCreatedEventArgs args = new PdfFlowPageCreatedEventArgs(_currentPage, _pageDefaults);

				_pageCreatedHandler(this, args);

				// If the handler left a dimension unchanged, take it from the page defaults
				// instead, so a handler may change either the page itself or the defaults passed
				// in the event args.
				if (origWidth == _currentPage.Width)
				{
					_currentPage.Width = _pageDefaults.Width;
				}

				if (origHeight == _currentPage.Height)
				{
					_currentPage.Height = _pageDefaults.Height;
				}

				if (origRotation == _currentPage.Rotation)
				{
					_currentPage.Rotation = _pageDefaults.Rotation;
				}
			}

			// Content starts at the top margin as the handler may have left it; headers below can
			// push this further down.
			_verticalTop = _pageDefaults.Margins.Top;

			_currentPageReset = false;

			// Headers and footers are drawn last, after margins are final, because their layout
			// depends on the page index and margins.
			SetHeadersFooters(_currentPage);
		}

		private void CloseCurrentPageInner()
		{
			if (_currentPage == null)
			{
				return;
			}

			_currentPageReset = true;

			if (_pageCompletedHandler != null)
			{
				PdfFlowPageEventArgs args = new PdfFlowPageEventArgs(_currentPage);

				_pageCompletedHandler(this, args);
			}

			// Compression happens after PageCompleted so handlers can still draw on the page.
			_currentPage.Graphics.Compress();
		}

		private void SetHeadersFooters(PdfPage page)
		{
			bool isFirstPage = _fixedDocument.Pages.IndexOf(page) == 0;
			// Zero-based index, so odd indexes are the even page numbers 2, 4, 6 and so on.
			bool isEvenPage = _fixedDocument.Pages.IndexOf(page) % 2 == 1;

			PdfFlowDocumentFooter flowDocumentFooter = _headersFooters.GetFooter(isFirstPage, isEvenPage);

			if (flowDocumentFooter != null)
			{
				//save original bottom margin
				double orgBottomMargin = _pageDefaults.Margins.Bottom;

				// Footer content is laid out with the footer's own bottom margin so it can sit
				// below the normal content area.
				_pageDefaults.Margins.Bottom = flowDocumentFooter.BottomMargin;

				//calculate total heights of footer elements
				double footerHeight = 0;

				for (int i = 0; i < flowDocumentFooter.Content.Count; ++i)
				{
					footerHeight += flowDocumentFooter.Content[i].GetContentHeight(CurrentPageContentsAreaWidth);
				}

				//display footer
				_verticalTop = page.Height - flowDocumentFooter.BottomMargin - footerHeight - 0.2;//Add .2 to footer Y position to prevent Y position conflict between footer and content

				for (int i = 0; i < flowDocumentFooter.Content.Count; ++i)
				{
					AddContent(flowDocumentFooter.Content[i]);
				}

				// Body content must respect the page's bottom margin again, not the footer margin.
				_pageDefaults.Margins.Bottom = orgBottomMargin;

				_verticalTop = _pageDefaults.Margins.Top;
			}

			PdfFlowDocumentHeader flowDocumentHeader = _headersFooters.GetHeader(isFirstPage, isEvenPage);
			if (flowDocumentHeader != null)
			{
				_verticalTop = flowDocumentHeader.TopMargin;

				for (int i = 0; i < flowDocumentHeader.Content.Count; ++i)
				{
					AddContent(flowDocumentHeader.Content[i]);
				}

				// Body content never starts above the top margin, even when the header is shorter
				// than that margin.
				if (_verticalTop < _pageDefaults.Margins.Top)
				{
					_verticalTop = _pageDefaults.Margins.Top;
				}
			}
		}

		private void GenerateTocHeadingNumber(PdfFlowHeadingContent headingContent)
		{
			int index = 0;

			bool isParentLevelHeadingFound = false;

			bool isCurOrHigerLevelHeadingFound = false;

			// Starts at Count - 2 because the new heading is already the last item of the list.
			for (index = _lastHeadingContent.Count - 2; index >= 0; --index)
			{
				// A previous numbered heading of the same level means this one continues its
				// sequence; a lower level number is the parent and starts a new sequence under it.
				if (_lastHeadingContent[index].Level == headingContent.Level && _lastHeadingContent[index].AutoNumber)
				{
					isCurOrHigerLevelHeadingFound = true;

					break;
				}
				else if (_lastHeadingContent[index].Level < headingContent.Level)
				{
					isParentLevelHeadingFound = true;

					break;
				}
			}

			//copy heading number from antecedent heading and increment numbers

			headingContent.HeadingNumber = new int[headingContent.Level];

			if (isParentLevelHeadingFound || isCurOrHigerLevelHeadingFound)
			{
				// The found heading's number is no longer than this one's, since its level is
				// equal or lower.
				Array.Copy(_lastHeadingContent[index].HeadingNumber, headingContent.HeadingNumber, _lastHeadingContent[index].HeadingNumber.Length);

				if (isParentLevelHeadingFound)
				{
					// Levels below the parent start at 1, e.g. parent 2.3 and a level 4 heading
					// give 2.3.1.1.
					for (index = _lastHeadingContent[index].HeadingNumber.Length; index < headingContent.HeadingNumber.Length; ++index)
					{
						headingContent.HeadingNumber[index] = 1;
					}
				}
				else
				{
					// Same level: copy the sibling's number and increment the last part, e.g. 2.3
					// becomes 2.4.
					headingContent.HeadingNumber[headingContent.Level - 1]++;
				}
			}
			else
			{
				// No earlier sibling or parent: every level is 1, e.g. 1.1.1 for a first level 3
				// heading.
				for (index = 0; index < headingContent.HeadingNumber.Length; ++index)
				{
					headingContent.HeadingNumber[index] = 1;
				}
			}

			// The number block copies the formatting of the heading's first text block and is put
			// before it, so the number shows in the drawn heading.
			PdfFormattedTextBlock tocFormattedTextBlock = new PdfFormattedTextBlock(headingContent.Content.Paragraphs[0].Blocks[0] as PdfFormattedTextBlock);

			tocFormattedTextBlock.Text = headingContent.HeadingNumberAsString + " ";

			headingContent.Content.Paragraphs[0].Blocks.Insert(0, tocFormattedTextBlock);
		}

		private void GenerateTOCPage(PdfFlowDocumentTOCSettings tocSettings)
		{
			Dictionary<PdfFlowHeadingContent, PdfOutlineItem> headingContentTreePathCache = new Dictionary<PdfFlowHeadingContent, PdfOutlineItem>();

			PdfOutlineItemCollection addToOutlineItemCollection = null;

			for (int i = 0; i < _lastHeadingContent.Count; ++i)
			{
				// A maximum level of 0 means no limit.
				if (_lastHeadingContent[i].Level <= tocSettings.MaxHeadingLevelForDocumentOutline || tocSettings.MaxHeadingLevelForDocumentOutline == 0)
				{
					addToOutlineItemCollection = Outline;

					PdfOutlineItem outlineItem = new PdfOutlineItem();

					outlineItem.Title = _lastHeadingContent[i].ToString();

					PdfNamedDestination namedPageDestination = new PdfNamedDestination();

					namedPageDestination.Name = _lastHeadingContent[i].HeadingDestinationName;

					outlineItem.Destination = namedPageDestination;

					if (_lastHeadingContent[i].ParentHeading != null)
					{
						// A parent heading is always earlier in the list than its child; if the
						// parent was filtered out by the level limit this lookup throws
						// KeyNotFoundException.
						PdfOutlineItem parentOutlineItem = headingContentTreePathCache[_lastHeadingContent[i].ParentHeading];

						addToOutlineItemCollection = parentOutlineItem.Items;
					}

					addToOutlineItemCollection.Add(outlineItem);

					headingContentTreePathCache[_lastHeadingContent[i]] = outlineItem;
				}
			}

			headingContentTreePathCache.Clear();
		}

		private void GenerateTOCContentsPage(PdfFlowDocumentTOCSettings tocSettings)
		{
			//save state of current page
			PdfPage currentPage = _currentPage;
			PdfFlowPageDefaults pageDefaults = _pageDefaults;
			double verticalTop = _verticalTop;
			bool currentPageReset = _currentPageReset;


			// With no headings, nothing is generated and only the saved state is restored.
			if (_lastHeadingContent.Count > 0)
			{
				// First pass: lay the TOC out on temporary pages at the end only to count how many
				// pages it needs.
				int origPageCount = _fixedDocument.Pages.Count; ;

				this.StartNewPageInner(_fixedDocument.Pages.Count);

				PdfFormattedContent fc = new PdfFormattedContent();

				for (int i = 0; i < _lastHeadingContent.Count; ++i)
				{
					if (_lastHeadingContent[i].Level <= tocSettings.MaxHeadingLevelForContentsPage || tocSettings.MaxHeadingLevelForContentsPage == 0)
					{
						PdfFormattedTextBlock leftFormattedTextBlock = new PdfFormattedTextBlock(_lastHeadingContent[i].Content.ToString(), tocSettings.ContentsTextFont);

						leftFormattedTextBlock.TextColor = tocSettings.ContentsTextColor;

						// Page numbers in the trial pass are placeholders; only the resulting page
						// count is used.
						string pageNumber = string.Format("{0}", _fixedDocument.Pages.IndexOf(_lastHeadingContent[i].DestinationPage) + 1);

						if (tocSettings.ContentsPageNumbers != null && tocSettings.ContentsPageNumbers.ContainsKey(_lastHeadingContent[i].DestinationPage))
						{
							pageNumber = tocSettings.ContentsPageNumbers[_lastHeadingContent[i].DestinationPage];
						}

						PdfFormattedTabBlock centrerFormattedTabBlock = new PdfFormattedTabBlock(pageNumber, tocSettings.ContentsTextFont);

						centrerFormattedTabBlock.TextColor = tocSettings.ContentsTextColor;

						centrerFormattedTabBlock.Filler = tocSettings.ContentsEntryFiller;

						PdfFormattedParagraph tocEntryParagraph = new PdfFormattedParagraph();

						tocEntryParagraph.Blocks.Add(leftFormattedTextBlock);
						tocEntryParagraph.Blocks.Add(centrerFormattedTabBlock);

						tocEntryParagraph.LeftIndentation = (_lastHeadingContent[i].Level - 1) * tocSettings.ContentsHeadingIndent;

						tocEntryParagraph.SpacingAfter = 3;

						fc.Paragraphs.Add(tocEntryParagraph);
					}
				}

				if (tocSettings.ContentsTitle != null)
				{
					AddContent(tocSettings.ContentsTitle);
				}

				PdfFlowTextContent flowContent = new PdfFlowTextContent(fc);

				AddContent(flowContent);

				//close rest of naviagtion page
				this.CloseCurrentPageInner();

				int tocPageCount = _fixedDocument.Pages.Count;

				int tocPageCountinc = tocPageCount - origPageCount;

				// Remove the trial pages so the TOC can be laid out again at its final position.
				while (origPageCount < _fixedDocument.Pages.Count)
				{
					_fixedDocument.Pages.RemoveAt(origPageCount);
				}

				//insert toc pages on default or specific position
				int contentPagesPosition = tocSettings.ContentsPagePosition;

				// A position that is negative or past the last page puts the TOC at the end.
				if (tocSettings.ContentsPagePosition < 0 || tocSettings.ContentsPagePosition >= _fixedDocument.Pages.Count)
				{
					contentPagesPosition = _fixedDocument.Pages.Count;
				}

				this.StartNewPageInner(contentPagesPosition);

				fc = new PdfFormattedContent();

				for (int i = 0; i < _lastHeadingContent.Count; ++i)
				{
					if (_lastHeadingContent[i].Level <= tocSettings.MaxHeadingLevelForContentsPage || tocSettings.MaxHeadingLevelForContentsPage == 0)
					{

						PdfNamedDestination namedPageDestination = new PdfNamedDestination();

						namedPageDestination.Name = _lastHeadingContent[i].HeadingDestinationName;

						PdfGoToAction goToAction = new PdfGoToAction();

						goToAction.Destination = namedPageDestination;

						PdfFormattedTextBlock leftFormattedTextBlock = new PdfFormattedTextBlock(_lastHeadingContent[i].Content.ToString(), tocSettings.ContentsTextFont);

						leftFormattedTextBlock.TextColor = tocSettings.ContentsTextColor;

						leftFormattedTextBlock.Action = goToAction;

						int pageNumberAsInt = _fixedDocument.Pages.IndexOf(_lastHeadingContent[i].DestinationPage);

						// Headings on pages after the insertion point move down by the TOC page
						// count, e.g. index 5, position 2 and a 2-page TOC gives page 7; earlier
						// pages just become one-based.
						if (pageNumberAsInt > contentPagesPosition)
						{
							pageNumberAsInt += tocPageCountinc;
						}
						else
						{
							pageNumberAsInt += 1;
						}

						string pageNumberAsString = string.Format("{0}", pageNumberAsInt);

						// A caller-supplied label for a page replaces the computed number.
						if (tocSettings.ContentsPageNumbers != null && tocSettings.ContentsPageNumbers.ContainsKey(_lastHeadingContent[i].DestinationPage))
						{
							pageNumberAsString = tocSettings.ContentsPageNumbers[_lastHeadingContent[i].DestinationPage];
						}

						PdfFormattedTabBlock centrerFormattedTabBlock = new PdfFormattedTabBlock(pageNumberAsString, tocSettings.ContentsTextFont);

						centrerFormattedTabBlock.TextColor = tocSettings.ContentsTextColor;

						centrerFormattedTabBlock.Filler = tocSettings.ContentsEntryFiller;

						centrerFormattedTabBlock.Action = goToAction;


						PdfFormattedParagraph tocEntryParagraph = new PdfFormattedParagraph();

						tocEntryParagraph.Blocks.Add(leftFormattedTextBlock);
						tocEntryParagraph.Blocks.Add(centrerFormattedTabBlock);

						tocEntryParagraph.LeftIndentation = (_lastHeadingContent[i].Level - 1) * tocSettings.ContentsHeadingIndent;

						tocEntryParagraph.SpacingAfter = 3;

						fc.Paragraphs.Add(tocEntryParagraph);
					}

				}

				if (tocSettings.ContentsTitle != null)
				{
					AddContent(tocSettings.ContentsTitle);
				}

				flowContent = new PdfFlowTextContent(fc);

				AddContent(flowContent);

				//close rest of naviagtion page
				this.CloseCurrentPageInner();
			}


			//restore state of current page
			_currentPage = currentPage;
			_pageDefaults = pageDefaults;
			_verticalTop = verticalTop;
			_currentPageReset = currentPageReset;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Gets available space(width and height) on current page.
		/// </summary>
		public PdfSize GetAvailableSpace()
		{
			return new PdfSize(CurrentPageContentsAreaWidth, CurrentPageContentsAreaHeight);
		}

		/// <summary>
		/// Adds flow content.
		/// </summary>
		/// <param name="flowContent">PdfFlowContent object.</param>
		public void AddContent(PdfFlowContent flowContent)
		{
			if (flowContent == null)
			{
				throw new ArgumentNullException("flowContent");
			}

			// Pages are created lazily, so the first AddContent opens the first page.
			if (_currentPage == null)
			{
				StartNewPageInner(_fixedDocument.Pages.Count);
			}

			PdfFlowHeadingContent headingContent = flowContent as PdfFlowHeadingContent;

			if (headingContent != null)
			{
				for (int i = _lastHeadingContent.Count - 1; i >= 0; --i)
				{
					if (_lastHeadingContent[i].Level < headingContent.Level)
					{
						headingContent.ParentHeading = _lastHeadingContent[i];

						break;
					}
				}

				_lastHeadingContent.Add(headingContent);

				// Names are unique per document because the list only grows: HC1, HC2 and so on.
				headingContent.HeadingDestinationName = "HC" + _lastHeadingContent.Count;

				if (headingContent.AutoNumber)
				{
					GenerateTocHeadingNumber(headingContent);
				}

				// A copy is drawn, so each AddContent call on the same heading object is laid out
				// separately.
				flowContent = new PdfFlowHeadingContent(headingContent);
			}

			bool isDestinationFound = false;
			bool isCurrentPageAttached = false;
			int testAreaResult = 0;

			double heightAdjustment = 0;

			PdfVisualRectangle[] contentMetaData = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

			flowContent.ResetLayout();

			do
			{
				// Result 1: content fits and is finished; 0: part fits, draw it and continue on a
				// new page; -1: nothing fits, move to a new page without drawing.
				testAreaResult = flowContent.TestLayout(_pageDefaults.Margins.Left, _verticalTop, CurrentPageContentsAreaWidth, CurrentPageContentsAreaHeight, contentMetaData, ref heightAdjustment);

				if (testAreaResult == 0 || testAreaResult == 1)
				{
					// A destination is registered only on the first page where the content is
					// drawn.
					if (!isDestinationFound && flowContent.DestinationName != null && flowContent.DestinationName.Trim() != "")
					{
						isDestinationFound = true;

						PdfPageDirectDestination destination = new PdfPageDirectDestination();

						destination.Page = _currentPage;
						destination.ZoomMode = PdfDestinationZoomMode.XYZ;
						destination.Left = 0;
						destination.Top = _verticalTop;
						destination.Zoom = 0;

						PdfNamedDestination namedDestination = new PdfNamedDestination();

						namedDestination.Name = flowContent.DestinationName;

						namedDestination.Destination = destination;

						_fixedDocument.NamedDestinations.Add(namedDestination);
					}

					if (!isCurrentPageAttached && headingContent != null)
					{
						isCurrentPageAttached = true;

						headingContent.DestinationPage = _currentPage;

						PdfPageDirectDestination destination = new PdfPageDirectDestination();

						destination.Page = _currentPage;
						destination.ZoomMode = PdfDestinationZoomMode.XYZ;
						destination.Left = 0;
						destination.Top = _verticalTop;
						destination.Zoom = 0;

						PdfNamedDestination namedDestination = new PdfNamedDestination();

						namedDestination.Name = headingContent.HeadingDestinationName;

						namedDestination.Destination = destination;

						_fixedDocument.NamedDestinations.Add(namedDestination);
					}

					if (_beforeFlowContentDraw != null)
					{
						PdfFlowContentDrawEventArgs args = new PdfFlowContentDrawEventArgs(_currentPage, flowContent);

						// Before-draw handlers get copies of the bounds, so changes to them do not
						// affect the layout being drawn.
						args.ContentBounds = new PdfVisualRectangle(contentMetaData[0]);
						args.ContentInnerBounds = new PdfVisualRectangle(contentMetaData[1]);
						args.ContentOuterBounds = new PdfVisualRectangle(contentMetaData[2]);

						_beforeFlowContentDraw(this, args);
					}

					flowContent.DrawContent(_currentPage.Graphics, _pageDefaults.Margins.Left, _verticalTop, CurrentPageContentsAreaWidth, CurrentPageContentsAreaHeight, contentMetaData);

					if (_afterFlowContentDraw != null)
					{
						PdfFlowContentDrawEventArgs args = new PdfFlowContentDrawEventArgs(_currentPage, flowContent);

						args.ContentBounds = contentMetaData[0];
						args.ContentInnerBounds = contentMetaData[1];
						args.ContentOuterBounds = contentMetaData[2];

						_afterFlowContentDraw(this, args);
					}

					_verticalTop = _verticalTop + heightAdjustment;
				}

				if (testAreaResult == -1 || testAreaResult == 0)
				{
					this.CloseCurrentPageInner();

					// The continuation page is inserted right after the current one, which keeps
					// order when laying out inside an earlier position such as a TOC.
					StartNewPageInner(_fixedDocument.Pages.IndexOf(_currentPage) + 1);
				}
			}
			while (testAreaResult != 1);
		}

		/// <summary>
		/// Closes current page.
		/// </summary>
		/// <remarks>
		/// Methods AddContent creates PDF pages automatically as needed. Use this method in situation when you are using manual layout content 
		/// to fit current page where AddContent method can not determine correct placement of content.
		/// </remarks>
		public void CloseCurrentPage()
		{
			if (!_currentPageReset)
			{
				CloseCurrentPageInner();
			}

			// The next AddContent call will open a new page.
			_currentPage = null;
		}

		/// <summary>
		/// Starts new page.
		/// </summary>
		/// <remarks>
		/// Methods AddContent creates PDF pages automatically as needed. Use this method in situation when you are using manual layout content 
		/// to fit current page where AddContent method can not determine correct placement of content.
		/// </remarks>
		public void StartNewPage()
		{
			if (!_currentPageReset)
			{
				CloseCurrentPageInner();
			}

			StartNewPageInner(_fixedDocument.Pages.Count);
		}

		/// <summary>
		/// Gets PdfFixedDocument instance.
		/// </summary>
		public PdfFixedDocument GetFixedDocument()
		{
			return _fixedDocument;
		}

		/// <summary>
		/// Generates table of contents and content pages for PdfFlowDocument.
		/// </summary>
		public void GenerateTableOfContents()
		{
			this.GenerateTableOfContents(new PdfFlowDocumentTOCSettings());
		}

		/// <summary>
		/// Generates table of contents and content pages for PdfFlowDocument.
		/// </summary>
		/// <param name="tocSettings">Specify TOC settings.</param>
		public void GenerateTableOfContents(PdfFlowDocumentTOCSettings tocSettings)
		{
			if(tocSettings == null)
			{
				throw new ArgumentNullException("tocSettings");
			}

			if (tocSettings.GenerateDocumentOutline)
			{
				this.GenerateTOCPage(tocSettings);
			}

			if (tocSettings.GenerateContentsPage)
			{
				this.GenerateTOCContentsPage(tocSettings);
			}
		}

		/// <summary>
		/// Save PDF document to stream object.
		/// </summary>
		/// <param name="stream">Stream object for output PDF document.</param>
		/// <param name="securityHandler">PdfSecurityHandler object.</param>
		/// <param name="enableObjectCompression">Enable PDF object compression.</param>
		public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
		{
			if (!_currentPageReset)
			{
				this.CloseCurrentPageInner();
			}

			_fixedDocument.Save(stream, securityHandler, enableObjectCompression);
		}

		#endregion
	}
}
