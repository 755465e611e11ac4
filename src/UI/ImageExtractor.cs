using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Messages;
using GalaSoft.MvvmLight.Messaging;
using Wpf.Interop;

namespace Wpf.UI
{
	/// <summary>
	/// This class uses ImageQueue derived from PriorityQueue to manage the requests
	/// to extract.  Articles is responsible for adding and updating the priority
	/// of the requests as a clip is scrolled into view.  This class processes
	/// the queue.
	/// </summary>
	class ImageExtractor
	{
		#region Fields
		private readonly ImageQueue<ExtractImagesMsg> _queue;
		private readonly AlvaLinAdapter _adapter;
		#endregion Fields

		public ImageExtractor( AlvaLinAdapter adapter )
		{
			_adapter = adapter;
			_queue = new ImageQueue<ExtractImagesMsg>();
			_queue.ItemReadyForProcessing += ExtractImage;
			
			Messenger.Default.Register<ExtractImagesMsg>( this, AddImageToExtract );
		}

		#region Event Handlers - Called from the AlvaLin Code

		private void AdapterFinished()
		{
			// Once the extraction is completed - dequeue the extract message
			// and send it as a ImageIsReadyMsg
			ExtractImagesMsg msg = Dequeue();
			// Sends are serialized with any other code that locks Messenger.Default.
			lock( Messenger.Default )
			{
				// Use the actual file path and not the fragment path
				Messenger.Default.Send( new ImageIsReadyMsg( msg.ActualLocalPath ) );
			}
		}
		#endregion Event Handlers - Called from the AlvaLin Code

		#region Queue Management

		/// <summary>
		/// Dequeue the next ExtractImagesMsg from the queue.  This is wrapped in
		/// a lock to syncronize the queue.
		/// </summary>
		private ExtractImagesMsg Dequeue()
		{
			ExtractImagesMsg msg;

			lock( _queue )	// Synchronize the queue
				msg = _queue.Dequeue();

			return msg;
		}
		#endregion Queue Management

		#region Extraction

		/// <summary>
		/// Only peeks: the message stays at the head until AdapterFinished dequeues it, so the head
		/// is always the item being extracted.
		/// </summary>
		private void ExtractImage( object sender, EventArgs e )
		{
			// Peek Only - leave the item in the queue until complete
			ExtractImagesMsg extractMsg = _queue.Peek();

			// Setup the structures to make the call to the extraction.

			// Extract Image Parameters
			ImagePostStruct postParams = new ImagePostStruct
			{
				issueId = extractMsg.IssueId,
				numRects = 1,
				pageNumber = extractMsg.PageNumber
			};

			List< ImageInfoStruct > infos = new List< ImageInfoStruct >();
			ImageData data = extractMsg.ImageData;

			// An existing output file means the picture is already on disk, so no rectangle is
			// added and the message is dequeued below without calling the engine.
			if( !File.Exists( extractMsg.ActualLocalPath ) )
			{
				int reqHeight = extractMsg.ReqHeight;
				int reqWidth  = extractMsg.ReqWidth;

				// If the requested width and height are not set - calculate it from the
				// ImageData.
				if( reqHeight == 0 || reqWidth == 0 )
				{
					// If either requested size is zero, both are replaced by twice the source
					// region, e.g. a 150x100 region is requested at 300x200.
					reqHeight = (int) data.Height * 2;
					reqWidth  = (int) data.Width * 2;
				}

				infos.Add( new ImageInfoStruct
				{
					rect = new ImgRect( (int) data.X, (int) data.Y, (int) data.Width, (int) data.Height ),
					outFileName = extractMsg.ActualLocalPath,
					reqHeight = reqHeight,
					reqWidth  = reqWidth
				} );
			}

			if( infos.Count > 0 )
			{
				postParams.numRects = infos.Count;
				// The adapter calls AdapterFinished when done, which removes this message and
				// announces it.
				_adapter.ExtractImages( AdapterFinished, postParams, infos.ToArray() );
			}
			else
				// Already done - so just dequeue it and move
				// on to the next Image.
				Dequeue();
		}
		#endregion Extraction

		private void AddImageToExtract( ExtractImagesMsg msg )
		{
			lock( _queue )	// Synchronize the queue
				_queue.Enqueue( msg );
		}
	}
}
