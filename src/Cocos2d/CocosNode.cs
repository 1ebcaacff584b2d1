/*
 * Scene-graph node that holds position, rotation, scale, anchor and content size, keeps its
 * children ordered by z, and draws itself and them through the GL matrix stack. Setters of the
 * transform inputs mark a cached affine matrix dirty, and NodeToParentTransform rebuilds it on
 * demand. The world and node conversions chain that matrix up the Parent links. OnEnter and OnExit
 * walk the tree depth-first and resume or pause the node's actions in the shared ActionManager.
 * IsRunning decides whether a newly added child enters at once.
 */
using System;
using System.Collections.Generic;

namespace Cocos2d
{
	class CocosNode
	{
		public CocosNode()
		{
			IsRunning = false;

			// Scale starts at 1 on both axes, so Transform skips its scale call and the Scale
			// getter can be read without throwing.
			ScaleX = ScaleY = 1;
			Position = new CGPoint(0, 0);
			// The backing anchorPoint already starts at (0,0), so this assignment takes the
			// unchanged branch of the setter and TransformAnchor keeps its default.
			AnchorPoint = new CGPoint(0, 0);
			RelativeAnchorPoint = true;
			VertexZ = 0;
			Visible = true;
			Tag = -1;
			ZOrder = 0;

			// Starts dirty so the first NodeToParentTransform call builds the matrix.
			isTransformDirty = true;
		}

        public List<CocosNode> Children
        {
            get { return this.children; }
        }
        private List<CocosNode> children = new List<CocosNode>();

		public float Rotation 
		{ 
			get { return rotation; }
			set 
			{ 
				rotation = value;
				isTransformDirty = true;
			}
		}
		public float ScaleX 
		{ 
			get { return scaleX; } 
			set 
			{ 
				scaleX = value;
				isTransformDirty = true;
			}
		}
		public float ScaleY 
		{ 
			get { return scaleY; } 
			set 
			{ 
				scaleY = value; 
				isTransformDirty = true;
			}
		}
        /// <summary>
        /// Reading works only for uniform scale: with ScaleX 2 and ScaleY 1 the getter throws
        /// rather than pick an axis.
        /// </summary>
        public float Scale 
		{ 
			get 
			{ 
				if (ScaleX != ScaleY)
				{
					throw new InvalidOperationException("ScaleX is different from ScaleY");
				}
				return ScaleX;
			}
			set 
			{ 
				ScaleX = ScaleY = value; 
				isTransformDirty = true;
			} 
		}
        public CGPoint Position 
		{ 
			get { return position; } 
			set 
			{ 
				position = value; 
				isTransformDirty = true;
			}
		}
        public virtual float Opacity { get; set; }

        public bool RelativeAnchorPoint { get; set; }

        public CGPoint TransformAnchor { get; set; }

        /// <summary>
        /// TransformAnchor is the anchor in content units: ContentSize 100x50 with AnchorPoint
        /// (0.5,0.5) gives (50,25). It is recomputed only when the anchor actually changes.
        /// </summary>
        public CGPoint AnchorPoint 
		{ 
			get { return anchorPoint; } 
			set 
			{

				if (this.anchorPoint != value)
				{
					this.anchorPoint = value;

					TransformAnchor = new CGPoint(ContentSize.Width * anchorPoint.X, ContentSize.Height * anchorPoint.Y);
					isTransformDirty = true;
				}
			}
		}
        /// <summary>
        /// Always recomputes TransformAnchor from the current AnchorPoint, so a size set after the
        /// anchor still moves the pivot.
        /// </summary>
        public CGSize ContentSize 
		{ 
			get { return this.contentSize; } 
			set 
			{ 
				this.contentSize = value;
				TransformAnchor = new CGPoint(contentSize.Width * AnchorPoint.X, contentSize.Height * AnchorPoint.Y);
				isTransformDirty = true;
			}
		}
        /// <summary>
        /// Built from Position and ContentSize alone; anchor, rotation and scale play no part.
        /// </summary>
        public virtual CGRect Rect { get { return new CGRect(Position.X, Position.Y, contentSize.Width, contentSize.Height); } }
        public float VertexZ { get; set; }

        public bool Visible { get; set; }
        public Camera Camera { get; set; }

		/// <summary>
		/// Set only by InsertChild, so it holds the z the node was last added with, or 0 if it was
		/// never added.
		/// </summary>
		public int ZOrder 
		{ 
			get;
			private set;
		}

		public bool IsRunning
		{ 
			get; 
			private set; 
		}

        public CocosNode Parent { get; set; }

        public int Tag { get; set; }

		public virtual void OnEnter()
		{
			// Call OnEnter() for all children
			foreach(CocosNode child in Children)
			{
				child.OnEnter();
			}

			// The node's own actions are resumed only after its whole subtree has entered.
			ActivateTimers();

			IsRunning = true;
		}

		public virtual void OnEnterTransitionDidFinish()
		{
			foreach(CocosNode child in Children)
			{
				child.OnEnterTransitionDidFinish();
			}
		}

		public virtual void OnExit()
		{
			// Call OnExit() for all children
			foreach(CocosNode child in Children)
			{
				child.OnExit();
			}

			DeactivateTimers();

			IsRunning = false;
		}

		/// <summary>
		/// Keeps children sorted by z through InsertChild and overwrites the node's Tag and Parent.
		/// The node enters at once only when this parent is already running; otherwise the parent's
		/// own OnEnter reaches it later.
		/// </summary>
		public void AddChild(CocosNode node, int z, int tag)
		{
			if (this.children == null)
			{
				this.children = new List<CocosNode>();
			}

			this.InsertChild(node, z);

			node.Tag = tag;
			node.Parent = this;
			if (IsRunning)
			{
				node.OnEnter();
			}
		}

		public void AddChild(CocosNode node, int z)
		{
			this.AddChild(node, z, node.Tag);
		}

		/// <summary>
		/// Reuses the node's existing ZOrder, which is 0 for a node never added before.
		/// </summary>
		public void AddChild(CocosNode node)
		{
			AddChild(node, node.ZOrder, node.Tag);
		}

		public virtual void Draw()
		{

		}
		public virtual void Visit()
		{
			if (!Visible)
			{
				return;
			}

			// The push and pop bracket this node's transform, so it affects only this subtree and
			// each sibling starts from the parent's matrix.
			gl.PushMatrix();

			this.Transform();

			// Children are sorted ascending by z, so the first non-negative child ends the
			// negative run; the negative children are drawn behind the node.
			foreach (CocosNode child in Children)
			{
				if (child.ZOrder >= 0)
				{
					break;
				}
				child.Visit();
			}

			Draw();

			// Skips the negative children already drawn and visits z 0 and above in front of the
			// node.
			foreach (CocosNode child in Children)
			{
				if (child.ZOrder >= 0)
				{
					child.Visit();
				}
			}

			gl.PopMatrix();
		}

		public CGAffineTransform NodeToParentTransform(bool bRot)
		{
			// The matrix is cached until a setter marks it dirty or it is asked for with the other
			// bRot.
			if (isTransformDirty || isTransformRot != bRot)
			{
				transform = CGAffineTransform.AffineTransformIdentify;

				// Without relative anchoring the node's origin, not its anchor, sits at Position,
				// so the anchor offset is added here to cancel the final -TransformAnchor
				// translate.
				if (!RelativeAnchorPoint)
				{
					transform = CGAffineTransform.Translate(TransformAnchor.X, TransformAnchor.Y);
				}

				// Each step is applied to a point before the ones above it, in the order that
				// Transform() sets up the GL matrix.
				transform = CGAffineTransform.Translate(Position.X, Position.Y).Concat(transform);

				if (bRot)
				{
					transform = CGAffineTransform.Rotate(Rotation).Concat(transform);
				}

				transform = CGAffineTransform.Scale(ScaleX, ScaleY).Concat(transform);

				transform = CGAffineTransform.Translate(-TransformAnchor.X, -TransformAnchor.Y).Concat(transform);

				isTransformDirty = false;
				isTransformRot = bRot;
			}

			return transform;
		}

		/// <summary>
		/// Chains this node's matrix with each ancestor's up to the root, child first, so the
		/// result maps a point from this node's space to world space.
		/// </summary>
		public CGAffineTransform NodeToWorldTransform(bool bRot)
		{
			CGAffineTransform t = NodeToParentTransform(bRot);
			CocosNode p = Parent;

			for (; p != null; p = p.Parent)
			{
				t = t.Concat(p.NodeToParentTransform(bRot));
			}

			return t;
		}

		/// <summary>
		/// Stops just below node and leaves out node's own matrix, so the result maps into node's
		/// space. If node is not an ancestor, the walk runs to the root and yields the world
		/// transform.
		/// </summary>
		public CGAffineTransform NodeToNodeTransform(CocosNode node, bool bRot)
		{
			CGAffineTransform t = NodeToParentTransform(bRot);

			for (CocosNode p = Parent; p != node && p != null; p = p.Parent)
			{
				t = t.Concat(p.NodeToParentTransform(bRot));
			}

			return t;
		}

		/// <summary>
		/// Always includes rotation and inverts the full node-to-world matrix.
		/// </summary>
		public CGPoint ConvertToSelfSpace(CGPoint worldPoint)
		{
			return this.NodeToWorldTransform(true).Invert().ApplyPoint(worldPoint);
		}

		public CGPoint ConvertToWorldSpace(CGPoint nodePoint, bool bRot)
		{
			return NodeToWorldTransform(bRot).ApplyPoint(nodePoint);
		}

		public CGPoint ConvertToNodeSpace(CGPoint nodePoint, CocosNode node, bool bRot)
		{
			return NodeToNodeTransform(node, bRot).ApplyPoint(nodePoint);
		}

		/// <summary>
		/// Recurses to the root first, so GL transforms are applied from the root down to the
		/// parent; this node's own Transform is left to the caller.
		/// </summary>
		public void TransformAncestors()
		{
			if (Parent != null)
			{
				Parent.TransformAncestors();
				Parent.Transform();
			}
		}

		/// <summary>
		/// Worked case with TransformAnchor (50,25) and Position (10,10). With RelativeAnchorPoint
		/// the steps are translate (-50,-25), translate (60,35), rotate, scale, translate
		/// (-50,-25), so the anchor point (50,25) lands on (10,10). Without it the first translate
		/// is skipped, the anchor lands on (60,35), and the origin stays at Position.
		/// </summary>
		public void Transform()
		{
			if (RelativeAnchorPoint && (TransformAnchor.X != 0 || TransformAnchor.Y != 0)) 
			{
				gl.Translatef(-TransformAnchor.X, -TransformAnchor.Y, VertexZ);
			}

			if (TransformAnchor.X != 0 || TransformAnchor.Y != 0)
			{
				gl.Translatef(Position.X + TransformAnchor.X, Position.Y + TransformAnchor.Y, VertexZ);
			}
			else if (Position.X != 0 || Position.Y != 0)
			{
				gl.Translatef(Position.X, Position.Y, VertexZ);
			}

			if (Rotation != 0)
			{
				gl.Rotatef(-Rotation, 0, 0, 1);
			}

			if (ScaleX != 1 || ScaleY != 1)
			{
				gl.Scalef(ScaleX, ScaleY, 1);
			}

			if (TransformAnchor.X != 0 || TransformAnchor.Y != 0)
			{
				gl.Translatef(-TransformAnchor.X, -TransformAnchor.Y, VertexZ);
			}
		}
		
		/// <summary>
		/// AddAction receives !IsRunning, so an action started before OnEnter is registered with
		/// the opposite flag from one started on a running node. The same action is returned so it
		/// can later be passed to StopAction.
		/// </summary>
		public Action RunAction(Action action)
		{
			ActionManager.Instance.AddAction(action, this, !IsRunning);
			return action;
		}

		public void StopAllActions()
		{
			ActionManager.Instance.RemoveAllActionsFromTarget(this);
		}

		public void StopAction(Action action)
		{
			ActionManager.Instance.RemoveAction(action);
		}

		public void StopActionByTag(int aTag)
		{
			ActionManager.Instance.RemoveActionByTag(aTag, this);
		}

		public Action GetActionByTag(int aTag)
		{
			return ActionManager.Instance.GetActionByTag(aTag, this);
		}

		public int NumberOfRunningActions()
		{
			return ActionManager.Instance.NumberOfRunningActionsInTarget(this);
		}
		#region Private members

		/// <summary>
		/// Inserts before the first child with a greater z, so equal z keeps insertion order. For
		/// children with z [-1, 0, 0, 2], a new z 0 goes to index 3, and a z above all others is
		/// appended.
		/// </summary>
		private void InsertChild(CocosNode node, int z)
		{
			int i = 0;
			bool added = false;
			foreach (CocosNode child in this.children)
			{
				if (child.ZOrder > z)
				{
					added = true;
					this.children.Insert(i, node);
					break;
				}

				i++;
			}

			if (!added)
			{
				this.children.Add(node);
			}

			node.ZOrder = z;
		}

		/// <summary>
		/// Paired with DeactivateTimers: OnEnter resumes and OnExit pauses every action this node
		/// owns in the ActionManager.
		/// </summary>
		void ActivateTimers()
		{
			ActionManager.Instance.ResumeAllActionsForTarget(this);
		}

		void DeactivateTimers()
		{
			ActionManager.Instance.PauseAllActionsForTarget(this);
		}

		private CGPoint anchorPoint;
		private CGSize contentSize;
		private bool isTransformDirty;
		private bool isTransformRot;
		/// <summary>
		/// Cached result of NodeToParentTransform, valid while isTransformDirty is false and
		/// isTransformRot matches the requested bRot.
		/// </summary>
		private CGAffineTransform transform;

        	private float rotation;
		private float scaleX, scaleY;
        protected CGPoint position;
		#endregion
	}
}
