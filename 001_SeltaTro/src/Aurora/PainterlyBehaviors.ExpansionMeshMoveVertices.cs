/*
 * Moves the vertices of a half-edge mesh in response to mouse samples and accumulated forces, and
 * grows the mesh by splitting long active edges. MoveVertices runs in three stages: it gathers the
 * vertices near each sample (through a GPU kernel or an R-tree sphere search), computes and
 * applies per-vertex motion, then runs the CPU sculpt brushes and refreshes the R-tree with the
 * moved positions. On the CPU path, EdgeForce and BendingResistance add to the shared
 * totalWeightedMoves and totalWeights accumulators, and MoveVertices averages them. Both walk the
 * activeHE list that NewSplitFace fills, and ClearForces must size the accumulators to the current
 * vertex count before they add to them. NewSplitFace calls InheritVals after each split, so that
 * each per-vertex list gains one entry for every vertex added.
 */
using Grasshopper.Kernel;
using Plankton;
using Rhino.Geometry;
using PlanktonGh;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;
using ghgl;
using Aurora.PainterlyGPU;
using PainterlyExpansion.PainterlyTypes;
using Aurora;
using PainterlyExpansion;
using PainterlyExpansion.PainterlyGPU;

namespace Aurora
{
    public partial class PainterlyBehaviors : GLShaderComponentBase
    {
        public partial class PainterlyExpansionMesh
        {
            // Main processing moves for mouse sample actions
            public void MoveVertices(List<Point3d> samples, List<int> searchList, List<int> keys,  List<Vector3d> camDir, bool kDown, bool paint, bool enableGPU, double mForce, double borderDist, List<double> rFactor)
            {
                // timingDiagnostics is rebuilt from scratch on every call, so it only reports the
                // timings of the latest pass.
                timingDiagnostics = "";
                Stopwatch preprocessSW = Stopwatch.StartNew();
                List<int> rebuildIndices = new List<int>();
                // Sculpt offsets indexed by vertex index. They start zeroed and are read below as
                // additive offsets when a key is down on the CPU path.
                Vector3[] sculptVecs = new Vector3[Mesh.Vertices.Count];
                preprocessSW.Stop();
                timingDiagnostics += "\nPreprocessing Time: " + preprocessSW.ElapsedMilliseconds + "ms";

                // Neighbourhoods are gathered only while a key is down and every sample has a
                // matching key code. Otherwise mouseIndices keeps what it held from an earlier
                // call, and rebuildIndices stays empty.
                if (kDown && samples.Count == keys.Count)
                {
                    // One neighbourhood list per sample, so mouseIndices[s] pairs with samples[s],
                    // keys[s] and camDir[s]. The CPU brushes near the end rely on this pairing.
                    mouseIndices = new List<int>[samples.Count];

                    for (int s = 0; s < samples.Count; s++)
                    {
                        mouseIndices[s] = new List<int>();
                    }
                    timingDiagnostics += string.Format("\nGPU Samples Diagnostics: [{0},{1}]", Mesh.Vertices.Count, samples.Count);

                    if (enableGPU)
                    {
                        try
                        {
                            preprocessSW.Restart();
                            // The slots are positional. A new float array starts zeroed, so slot 6
                            // stays 0 unless folding is on.
                            float[] parameters = new float[9];
                            parameters[0] = (float)mRad; // searchRadius
                            parameters[1] = (float)borderDist; // borderDist
                            parameters[2] = 0; // active edge flag
                            if (activeEdge)
                            {
                                parameters[2] = 1f;
                            }
                            parameters[3] = (float)sculptingForce; // sculptingForce
                            parameters[4] = (float)pForce; // pullForce
                            if (mouseForce)
                            {
                                parameters[5] = (float)paintforce; // paintForce
                            }
                            else
                            {
                                parameters[5] = 0; // paintForce
                            }
                            if (foldingBehaviour)
                            {
                                parameters[6] = 1; // folding behaviour
                            }
                            // Slot 7 flags samples that arrive close together. For example, with
                            // iteration 100 and lastSampleIndex 90, maxSamples is 10 and the flag
                            // is 1; with 120 against 100 the gap is 20 and the flag is 0.
                            // lastSampleIndex then moves to the current iteration, so the next
                            // call measures its gap from this one.
                            maxSamples = iteration - lastSampleIndex;
                            if (maxSamples < 15)
                            {
                                parameters[7] = 1;
                            }
                            else
                            {
                                parameters[7] = 0;
                            }
                            parameters[8] = samples.Count; // sample count
                            lastSampleIndex = iteration;

                            // Samples and camera directions are copied into parallel arrays.
                            // camDir needs at least samples.Count entries, or the indexing throws.
                            Vector3[] sampleCoords = new Vector3[samples.Count];
                            Vector3[] sampleVecs = new Vector3[samples.Count];
                            for (int s = 0; s < samples.Count; s++)
                            {
                                sampleCoords[s] = new Vector3(samples[s]);
                                sampleVecs[s] = new Vector3(camDir[s]); 
                            }
                            preprocessSW.Stop();
                            timingDiagnostics += "\nGPU Preprocessing Time: " + preprocessSW.ElapsedMilliseconds + "ms";
                            preprocessSW.Restart();
                     
                            // kIndices holds the vertex indices that the GPU pass selects from
                            // gpuVerts for these samples and key codes.
                            pCompute.CalculateUserInput(userInputKernels, gpuVerts, sampleCoords, sampleVecs, parameters, keys.ToArray(), out var kIndices);
                            
                            preprocessSW.Stop();
                            timingDiagnostics += "\n| TOTAL: GPU Mouse Sample Processing Time: " + preprocessSW.ElapsedMilliseconds + "ms";
                            preprocessSW.Restart();
                            // searchList is the caller's list and is overwritten in place, so the
                            // caller sees the GPU-selected vertices after return. With a key down,
                            // rebuildIndices and searchList then hold the same indices.
                            rebuildIndices = kIndices;
                            searchList.Clear();
                            searchList.AddRange(rebuildIndices);
                            timingDiagnostics += string.Format("\n| COUNT: Rebuild Indices Count: {0} verts" , rebuildIndices.Count);
                    
                        
                            preprocessSW.Stop();
                            timingDiagnostics += "\nGPU Mouse Sample Flag Processing Time: " + preprocessSW.ElapsedMilliseconds + "ms";
                        }
                        catch (Exception e)
                        {
                            // The failure is stored in eM and the error flag rather than rethrown.
                            // If the kernel call itself throws, rebuildIndices stays empty and
                            // searchList keeps its old contents.
                            eM = "Error Painting Mesh on GPU: \nStage: MoveVertices\n" + e.Message;
                            error = true;
                        }
                 
                    }
                    else
                    {
                        // The R-tree is built lazily from the current vertex positions on first
                        // use. After that it is kept up to date incrementally by the refresh at
                        // the end of this method.
                        if (_rTree.Count == 0) _rTree = InitRTree();
                        SpatialHash spatialHash = new();
                        if (enableGPU)
                        {
                            spatialHash.CreateSpatialHash(Mesh, minBounds[0], (float)mRad, Mesh.Vertices.Count);
                        }
                        for (int r = 0; r < samples.Count; r++)
                        {

                            if (enableGPU)
                            {

                                mouseIndices[r].AddRange(SpatialHash.SearchHashGrid(Mesh, spatialHash, new PainterlyExpansion.PainterlyTypes.Vector3(samples[r]), minBounds[0], (float)mRad, Mesh.Vertices.Count, offsets3D));

                            }
                            else
                            {

                                // The callback runs during Search, so the captured r is still the
                                // current sample. Each hit's Id is a vertex index, because
                                // InitRTree inserts vertices under their own index.
                                _rTree.Search(new Sphere(samples[r], mRad), (sender, args) => // all verts in sphere neighborhood
                                {
                                    mouseIndices[r].Add(args.Id);
                                });
                            }

                            // Only key codes 2, 3 and 4 add their neighbourhoods to
                            // rebuildIndices, which becomes the set of vertices to move and to
                            // refresh in the R-tree. Overlapping spheres can add the same vertex
                            // twice; Distinct removes these duplicates later.
                            if (keys[r] == 2 || keys[r] == 3 || keys[r] == 4)
                            {
                                rebuildIndices.AddRange(mouseIndices[r]);
                            }
                        }
                        Curve[] c = new Curve[0];
                        // Samples run in parallel, each calling mousePainter for every vertex in
                        // its own neighbourhood. A vertex shared by two samples can therefore be
                        // visited from two threads.
                        Parallel.For(0, mouseIndices.Length, i =>
                        {
                            for (int j = 0; j < mouseIndices[i].Count; j++)
                            {
                                mousePainter(mouseIndices[i][j], i, this, samples, keys, c);
                            }
                        });          
                    }             
                }

                preprocessSW.Restart();

                Point3d[] pts = new Point3d[1];
                bool manualRTree = false; 
                if (!enableGPU || manualRTree)
                {
                    // Old positions are captured before any move, because RTree.Remove needs the
                    // point an entry was inserted at. Distinct ensures each vertex is moved and
                    // re-inserted only once.
                    pts = new Point3d[rebuildIndices.Count];
                    rebuildIndices = rebuildIndices.Distinct().ToList();
                    // The R-tree is updated at the end whenever the GPU is off, so the old positions
                    // are recorded then, whatever rTreeTest says.
                    if (!enableGPU)
                    {
                        Parallel.For(0, rebuildIndices.Count, i =>
                        {
                            pts[i] = Mesh.Vertices[rebuildIndices[i]].ToPoint3d();
                        });
                    }
                }

                if (foldingBehaviour && !enableGPU)
                {
                    // With folding on the CPU, each searched vertex that both gathered force
                    // weight and lies in the active range is smoothed before motion is applied.
                    Parallel.For(0, searchList.Count, i =>
                    {
                        if (totalWeights[searchList[i]] > 0 && activeRange[searchList[i]] > 0)
                        {
                            ActiveSmooth(searchList[i], borderDist);
                        }
                    });
                }
                preprocessSW.Stop();
                timingDiagnostics += "\nPre-Motion Vector Application Time: " +
                                     preprocessSW.ElapsedMilliseconds + "ms";
                // When paint is true, no motion is applied here. Only the neighbourhood gathering,
                // the sculpt brushes and the R-tree refresh take effect.
                if (!paint)
                {
                    // With a key down, the vertices to move are the sample neighbourhoods;
                    // otherwise they are the caller's searchList.
                    List<int> moveList = new List<int>();
                    if (kDown)
                    {
                        moveList = rebuildIndices;
                    }
                    else
                    {
                        moveList = searchList;
                    }

                    string stage = "";
                    bool proceed = false; 
                    if (moveList.Count > 0)
                    {
                        proceed = true;
                    }
                    // If there is nothing to move, every searched vertex is passed to cooldown
                    // instead.
                    if (searchList.Count > 0 && !proceed)
                    {
                        Parallel.For(0, searchList.Count, i =>
                        {
                            cooldown(searchList[i], this);
                        });
                    }
                    if (enableGPU && proceed)
                    {
                        try
                        {                        
                            // This placeholder is replaced by the output of CalculateVectors. That
                            // output is read by vertex index (moveVecs[index]), not by position in
                            // mList.
                            Vector3[] moveVecs = new Vector3[1];
                            
                            if (moveList.Count > 0)
                            {
                                preprocessSW.Restart();
                                // This eleven-slot layout differs from the nine-slot sample pass.
                                // Slot 5 carries mForce, slot 7 marks a key down, slot 8 always
                                // carries paintforce, slot 9 flags painting, and slot 10 flags the
                                // eulerian behaviour. Any slot left unset stays zero.
                                float[] parameters = new float[11];
                                parameters[0] = (float)mRad; // searchRadius
                                parameters[1] = (float)borderDist; // borderDist
                                parameters[2] = 0; // active edge flag
                                if (activeEdge)
                                {
                                    parameters[2] = 1f;
                                }
                                parameters[3] = (float)sculptingForce; // sculptingForce
                                parameters[4] = (float)pForce; // pullForce
                                parameters[5] = (float)mForce; // push force
                                if (foldingBehaviour)
                                {
                                    parameters[6] = 1; // folding behaviour
                                }

                                if (kDown)
                                {
                                    parameters[7] = 1; // smoothing behaviour
                                   
                                }
                              
                              
                                parameters[8] = (float)paintforce; // paint force
                                if (mouseForce)
                                {
                                    parameters[9] = 1; // paint active
                                }

                                if (eulerianBehaviour)
                                {
                                    parameters[10] = 1; // painterly behaviour
                                }

                                stage = "Copying Vectors To Device";
                                // The move list is copied into an int array, the form the kernel
                                // call takes.
                                int[] mList = new int[moveList.Count];
                                Parallel.For(0, moveList.Count, i =>
                                {
                                    mList[i] = moveList[i];
                                });
                                stage = "Processing Movement Vectors";
                                pCompute.CalculateVectors(userInputKernels, mList, gpuVerts, parameters, out moveVecs);                        

                                preprocessSW.Stop();
                                timingDiagnostics += "\n| TOTAL: GPU Motion Vector Calculation Time: " +
                                                     preprocessSW.ElapsedMilliseconds + "ms";
                            }
                            stage = "Updating Mesh";
                            preprocessSW.Restart();
                            if (moveList.Count > 0)
                            {
                                Parallel.For(0, moveList.Count, i =>
                                {
                                    int index = moveList[i];
                                    // Active vertices always move by their vector. Inactive ones
                                    // move only while a key is down. Zero-length or invalid
                                    // vectors leave the vertex where it is.
                                    if (activeRange[index] > 0)
                                    {
                                        Vector3d vec = moveVecs[index].ToVetor3d();

                                        if (vec.IsValid && vec.Length > 0)
                                        {
                                            Mesh.Vertices.MoveVertex(index, vec);
                                            // If a move leaves the position invalid (for example
                                            // NaN), the vertex is reset to its gpuVerts position.
                                            if (Mesh.Vertices[index].ToPoint3d().IsValid == false)
                                            {
                                                Mesh.Vertices.SetVertex(index, gpuVerts[index].ToPoint3d());

                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (kDown)
                                        {
                                            Vector3d sVec = moveVecs[index].ToVetor3d();

                                            if (sVec.IsValid && sVec.Length > 0)
                                            {
                                                Mesh.Vertices.MoveVertex(index, sVec);
                                                if (Mesh.Vertices[index].ToPoint3d().IsValid == false)
                                                {
                                                    Mesh.Vertices.SetVertex(index, gpuVerts[index].ToPoint3d());
                                                }
                                            }
                                                
                                        }
                                    }
                                       
                                });
                            }

                            preprocessSW.Stop();
                            timingDiagnostics += "\nGPU Mesh Update Time: " +
                                                 preprocessSW.ElapsedMilliseconds + "ms";
                        }
                        catch (Exception e)
                        {
                            eM = "Error Calculating Vectors on GPU: \nStage: " + stage+ "\n" + e.Message;
                            error = true;
                            
                        }
                    }
                    else
                    {
                        Parallel.For(0, moveList.Count, i =>
                        {
                            int index = moveList[i];
                            // A vertex with no accumulated force weight moves only by its sculpt
                            // offset, and only while a key is down.
                            if (totalWeights[index] == 0) // Sculpting and/or mouse navigation
                            {
                                if (kDown)
                                {
                                    Vector3d sVec = sculptVecs[index].ToVetor3d();

                                    if (sVec.IsValid)
                                    {
                                        Mesh.Vertices.MoveVertex(index, sVec);
                                        if (Mesh.Vertices[index].ToPoint3d().IsValid == false)
                                        {
                                            Mesh.Vertices.SetVertex(index, gpuVerts[index].ToPoint3d());

                                        }
                                    }

                                }
                            }
                            else if(activeRange[index] > 0)
                            {
                                if (foldingBehaviour) //orange flagged base movements
                                {
                                    // The weighted average of the accumulated moves gives a
                                    // direction only; its length is set to mForce times
                                    // activeRange. For example, with mForce 0.1 and activeRange
                                    // 0.5 the step is 0.05, whatever the size of the summed
                                    // forces.
                                    Vector3d vec = totalWeightedMoves[index] / totalWeights[index];
                                    vec.Unitize();
                                    vec *= mForce * activeRange[index]; 
                                    if (mouseForce)
                                    {
                                        if (activeRange[index] > 0 && index < paintVecs.Count)
                                        {
                                            Vector3d paintVec = paintVecs[index];
                                            // Paint vectors whose squared length is 1e-12 or less
                                            // are skipped, since they are too short to give a
                                            // direction. The paint step is scaled by paintforce
                                            // and activeRange in the same way as the force step.
                                            if (paintVec.IsValid && paintVec.SquareLength > 1e-12)
                                            {
                                                paintVec.Unitize();
                                                Vector3d paintMove = paintVec * (paintforce * activeRange[index]);
                                                if (paintMove.IsValid && paintMove.SquareLength > 1e-12)
                                                {
                                                    vec += paintMove;
                                                }
                                            }
                                        }                                       
                                    }
                                    if (activeEdge && borderDist > 0)
                                    {
                                        // Near the border the step fades with distance from the
                                        // edge. For example, with borderDist 2 and edgeRange 0.5
                                        // the factor is 0.25; any edgeRange of 2 or more is
                                        // clamped to a factor of 1.
                                        double falloffItem = edgeRange[index];
                                        if (falloffItem > borderDist)
                                        {
                                            falloffItem = borderDist;
                                        }
                                        falloffItem = falloffItem / borderDist; // remapped from 0-1
                                        vec *= falloffItem;
                                    }
                                    if (enableGPU && !enableSplit)
                                    {
                                        vec += PainterlyMouseUtils.ActiveSmooth(index, vec, borderDist, this, true);
                                    }

                                    // Mouse Processing - if applicable
                                    if (kDown)
                                    {
                                        // While a key is down, the sculpt offset is added on top
                                        // of the force, paint and edge-faded step.
                                        vec += sculptVecs[index].ToVetor3d();
                                    }

                                    if (vec.IsValid)
                                    {
                                        Mesh.Vertices.MoveVertex(index, vec);
                                        if (Mesh.Vertices[index].ToPoint3d().IsValid == false)
                                        {
                                            Mesh.Vertices.SetVertex(index, gpuVerts[index].ToPoint3d());

                                        }
                                    }
                                }
                            }
                            else if (kDown)
                            {
                                // Mouse Processing - if applicable
                                Vector3d sVec = sculptVecs[index].ToVetor3d();
                             
                                // An inactive vertex that still carries weight moves only by its
                                // sculpt offset while a key is down.
                                Mesh.Vertices.MoveVertex(index, sVec);
                                
                            }

                        });
                    }

                  
                
                }

                // Active Sculpting
                if (kDown && !enableGPU)
                {
                    // CPU brushes run after the force motion, each on its own sample's
                    // neighbourhood. Key 2 applies Laplacian smoothing; keys 3 and 4 call
                    // StandardBrush and pass the key code on.
                    for (int i = 0; i < samples.Count; i++)
                    {
                        if (keys[i] == 2)
                        {
                            LaplacianSmooth(mouseIndices[i], samples[i], 1, borderDist, sculptingForce);

                        }
                        else if (keys[i] == 3 || keys[i] == 4)
                        {
                            StandardBrush(mouseIndices[i], keys[i], samples[i], camDir[i], borderDist, sculptingForce);
                        }
                    }                    
                }

                preprocessSW.Restart();
                preprocessSW.Stop();
                timingDiagnostics += "\nCooldown Time: " +
                                     preprocessSW.ElapsedMilliseconds + "ms";
                if (!enableGPU)
                {
                    // Each rebuilt vertex is removed at its recorded old position and re-inserted
                    // at its current one, so later sphere searches find the moved vertices. pts[i]
                    // and rebuildIndices[i] come from the same deduplicated order.
                    for (int i = 0; i < rebuildIndices.Count; i++)
                    {
                        _rTree.Remove(pts[i], rebuildIndices[i]);
                        _rTree.Insert(Mesh.Vertices[rebuildIndices[i]].ToPoint3d(), rebuildIndices[i]);
                    }
                }
            }
            // Helper Methods

            void curvatureAnalysis(Mesh m)
            {
                // Builds a per-vertex curvature estimate from how far neighbouring normals turn,
                // then maps it into the red and green channels of cols. curvature is reset to one
                // zeroed entry per vertex so the parallel loop can write by index.
                curvature = new List<float>();
                curvature.AddRange(new float[m.Vertices.Count]);
                Parallel.For(0, m.Vertices.Count,
                    i =>
                    {
                        // For each neighbour, the angle between the two normals is measured in a
                        // plane through the vertex whose normal is their cross product. Each angle
                        // is divided by the neighbour count, so c ends as the mean angle in
                        // radians; angles of 0.0001 or less are dropped.
                        int[] neighbours = m.TopologyVertices.ConnectedTopologyVertices(i);
                        Vector3d n = (Vector3d)m.Normals[i];
                        double c = 0;
                        for (int j = 0; j < neighbours.Length; j++)
                        {
                            Vector3d n2 = (Vector3d)m.Normals[neighbours[j]];
                            Plane p = new Plane(m.Vertices[i], Vector3d.CrossProduct(n, n2));

                            double neighbourCurvature = Vector3d.VectorAngle(n, n2, p) /
                                                        neighbours.Length;
                            if (neighbourCurvature > 0.0001)
                            {
                                c += neighbourCurvature;
                            }
                            else
                            {
                                c += 0;
                            }
                        }

                        // The square root of the mean angle is scaled by 180/π before storage.
                        curvature[i] = (float)(Math.Sqrt(c) * (180 / Math.PI));
                    });


                // The reference is four times the mean of these values. It is taken before the
                // next loop changes them.
                double avTotal = curvature.Average() * 4;

                // fitting of curvature values to mesh verts
                Parallel.For(0, m.Vertices.Count,
                    i =>
                    {
                        // Each value is raised to the power 1.3 and truncated to a whole number,
                        // then divided by avTotal and capped at 1. For example, with avTotal 40, a
                        // powered value of 30 gives 0.75, so red is 64 and the colour becomes
                        // (191, 64, B).
                        curvature[i] = (float)(int)Math.Pow(curvature[i], 1.3);
                        if (curvature[i] < avTotal)
                        {
                            curvature[i] = (float)(curvature[i] / avTotal);
                        }
                        else
                        {
                            curvature[i] = 1;
                        }

                        int red = Convert.ToInt32(255 * (1 - curvature[i])); // Use curvature* to modify: range 0-255
                        // Higher curvature shifts the colour from green toward red. Blue is kept
                        // from the existing colour, so cols must already hold one entry per
                        // vertex.
                        cols[i] = Color.FromArgb(255 - red, red, cols[i].B);
                    });                
            }

            public void InheritVals()
            {
                // Gives the newest vertex (index Count-1) the average activeRange, edgeRange,
                // curvature and colour of its neighbours, appending one entry to each list. It
                // must run right after a vertex is added and connected. With no neighbours, the
                // integer divisions below throw DivideByZeroException.
                int[] neighbSelect = Mesh.Vertices.GetVertexNeighbours(Mesh.Vertices.Count - 1);
                double inheritedActiveRange = 0;
                double inheritedEdgeRange = 0;
                float inheritedCurvature = 0;
                Color inheritedColor = Color.Empty;
                int Rval = 0;
                int Gval = 0;
                int Bval = 0;
                for (int j = 0; j < neighbSelect.Length; j++)
                {
                    inheritedActiveRange += activeRange[neighbSelect[j]];
                    inheritedEdgeRange += edgeRange[neighbSelect[j]];
                    inheritedCurvature += curvature[neighbSelect[j]];

                    Rval += cols[neighbSelect[j]].R;
                    Gval += cols[neighbSelect[j]].G;
                    Bval += cols[neighbSelect[j]].B;
                }

                // The colour channels use integer division and truncate; for example, red values
                // of 10 and 15 average to 12.
                Rval /= neighbSelect.Length;
                Gval /= neighbSelect.Length;
                Bval /= neighbSelect.Length;

                // The three-argument FromArgb gives an opaque colour with alpha 255.
                inheritedColor = Color.FromArgb(Rval, Gval, Bval);

                cols.Add(inheritedColor);
                inheritedActiveRange /= neighbSelect.Length;
                inheritedCurvature /= neighbSelect.Length;
                activeRange.Add((float)inheritedActiveRange);
                curvature.Add(inheritedCurvature);
                inheritedEdgeRange /= neighbSelect.Length;
                edgeRange.Add(inheritedEdgeRange);
            }

            void NewSplitFace(bool enableGPU, double borderDist)
            {
                bool[] edgeBool;
                try
                {
                    // If growth is off or activeCount is zero, the method returns before touching
                    // anything, so activeHE keeps its previous contents.
                    if (Grow == false)
                    {
                        return;
                    }

                    if (activeCount == 0)
                    {
                        return;
                    }

                    activeHE = new List<int>();
                    // Only edges at least 0.8 times CollisionDistance long are split; for example,
                    // with CollisionDistance 1.0 an edge of 0.85 splits and one of 0.75 does not.
                    double threshold = 0.8 * CollisionDistance;
                    int hCount = Mesh.Halfedges.Count;
                    // Flag i stands for the edge whose first halfedge is 2i.
                    int uniqueEdgesCount = hCount / 2;

                    List<bool> expanded = new List<bool>();
                    expanded.AddRange(new bool[Mesh.Vertices.Count]);
                    edgeBool = new bool[uniqueEdgesCount];

                    // Flags are computed in parallel because each iteration writes only its own
                    // slot. The splitting is done in a separate sequential loop because it changes
                    // the mesh.
                    Parallel.For(0, uniqueEdgesCount, i =>
                    {
                        int index = i * 2; // our index method only takes half the edges

                        int[] vs = Mesh.Halfedges.GetVertices(index);
                        if (activeRange[vs[0]] > 0 || activeRange[vs[1]] > 0)
                        {
                            if (activeEdge)
                            {
                                // With the active edge on, an edge is flagged only if at least one
                                // endpoint's edgeRange exceeds borderDist. Edges whose two
                                // endpoints both lie within borderDist of the edge are skipped.
                                if (edgeRange[vs[0]] > borderDist || edgeRange[vs[1]] > borderDist) // edge fade
                                {
                                    edgeBool[i] = true;
                                }
                            }
                            else
                            {
                                edgeBool[i] = true;
                            }
                        }

                    });

                    SplitFaceMap = new List<ValueTuple<int, int>>();
                    updateVertexList = new List<int>();
                    int edgeBoolIndex = 0;
                    // The bound hCount is read before any split, so halfedges created during this
                    // pass are not visited until the next call. edgeBoolIndex advances with i/2.
                    for (int i = 0; i < hCount; i += 2)
                    {
                        {
                            bool split = false;
                            if (edgeBool[edgeBoolIndex] == true)
                            {
                                // Every flagged edge goes into activeHE even when splitting is
                                // off, so EdgeForce and BendingResistance still act on it.
                                activeHE.Add(i);
                                split = true;
                            }

                            edgeBoolIndex++;

                            if (split && enableSplit)
                            {
                                int pair = Mesh.Halfedges.GetPairHalfedge(i);
                                // expanded limits each vertex to at most one split per pass. Both
                                // endpoints of a split edge are marked afterwards.
                                if (expanded[Mesh.Halfedges[i].StartVertex] == false &&
                                    expanded[Mesh.Halfedges[pair].StartVertex] == false)
                                {
                                    // Endpoints are recorded before the length test, so
                                    // updateVertexList also holds the endpoints of candidate edges
                                    // too short to split.
                                    updateVertexList.Add(Mesh.Halfedges[i].StartVertex); // for collision update
                                    updateVertexList.Add(Mesh.Halfedges[pair].StartVertex);

                                    if (Mesh.Halfedges.GetLength(i) >= threshold)
                                    {
                                        // The new vertex is read back at index Count-1 and placed
                                        // at the midpoint of the two original endpoints.
                                        int splitVertexIndex = Mesh.Halfedges.SplitEdge(i);
                                        Point3d newVertex = 0.5 * (Mesh.Vertices[Mesh.Halfedges[i].StartVertex].ToPoint3d() +
                                                                   Mesh.Vertices[Mesh.Halfedges[pair].StartVertex]
                                                                       .ToPoint3d());

                                        Mesh.Vertices.SetVertex(Mesh.Vertices.Count - 1, newVertex);

                                        // On the CPU path, the new vertex enters the R-tree only
                                        // when rTreeTest is set.
                                        if (rTreeTest && enableGPU == false)
                                        {
                                            _rTree.Insert(newVertex, Mesh.Vertices.Count - 1);
                                        }

                                        // For each side of the edge that has a face, the pair
                                        // (split face, index the next added face will get) is
                                        // recorded. Faces.Count is read before SplitFace so that
                                        // it names the new face. Naked sides (AdjacentFace -1) are
                                        // skipped.
                                        if (Mesh.Halfedges[i].AdjacentFace >= 0)
                                        {
                                            int fIndex = Mesh.Halfedges[i].AdjacentFace;
                                            int newIndex = Mesh.Faces.Count; // the quad we will be adding
                                            SplitFaceMap.Add(new ValueTuple<int, int> { Item1 = fIndex, Item2 = newIndex });
                                            splitFaceList.Add(fIndex);
                                            {
                                                Mesh.Faces.SplitFace(splitVertexIndex,
                                                    Mesh.Halfedges[i].PrevHalfedge);
                                            }
                                        }

                                        if (Mesh.Halfedges[pair].AdjacentFace >= 0)
                                        {
                                            int fIndex = Mesh.Halfedges[pair].AdjacentFace;
                                            int newIndex = Mesh.Faces.Count; // the quad we will be adding
                                            SplitFaceMap.Add(new ValueTuple<int, int>
                                                { Item1 = fIndex, Item2 = newIndex });
                                            splitFaceList.Add(fIndex);
                                            {
                                                Mesh.Faces.SplitFace(pair,
                                                    Mesh.Halfedges[Mesh.Halfedges[pair].NextHalfedge].NextHalfedge);
                                            }
                                        }


                                        // Values are inherited after both face splits, so the new
                                        // vertex already has its neighbours.
                                        InheritVals();

                                        // expanded.Add keeps the flag list the same length as the
                                        // vertex list and marks the new vertex as used.
                                        expanded.Add(true);
                                        expanded[Mesh.Halfedges[i].StartVertex] = true;
                                        expanded[Mesh.Halfedges[pair].StartVertex] = true;
                                    }
                                }
                            }
                        }
                    }

                    // Deduplicates updateVertexList, since a vertex shared by two candidate edges
                    // is added once for each.
                    updateVertexList = updateVertexList.Distinct().ToList();
                }
                catch (Exception e)
                {
                    // The failure is stored rather than rethrown, so the mesh and the lists may be
                    // left partly split.
                    eM = e.Message;
                    error = true;
                }
            }

            void ClearForces(bool enableGPU)
            {
                // Resets per-pass force state. On the GPU path it only writes the collision
                // distance and weight into colDist; the CPU accumulators are left untouched.
                if (enableGPU)
                {
                    colDist[0] = (float)CollisionDistance; 
                    colDist[1] = (float)CollisionWeight;


                }
                else
                {
                    // The CPU accumulators are replaced with zeroed lists sized to the current
                    // vertex count. Vertices added by splits therefore have slots before EdgeForce
                    // and BendingResistance add to them.
                    Vector3d[] weightArrayWM = new Vector3d[Mesh.Vertices.Count];
                    double[] weightArray = new double[Mesh.Vertices.Count];
                    totalWeightedMoves = new List<Vector3d>();
                    totalWeights = new List<double>();
                    totalWeightedMoves.AddRange(weightArrayWM);
                    totalWeights.AddRange(weightArray);
                }

                // paintVecs is padded with zero vectors up to the vertex count. It never shrinks,
                // and earlier paint directions are kept.
                if (Mesh.Vertices.Count > paintVecs.Count)
                {
                    Vector3d[] pArrayWM = new Vector3d[Mesh.Vertices.Count - paintVecs.Count];
                    paintVecs.AddRange(pArrayWM);
                }
            }

            void EdgeForce()
            {
                // Adds spring forces that pull together the endpoints of active edges. A zero
                // weight skips the whole pass.
                if (EdgeLengthWeight == 0)
                {
                    return;
                }

                for (int i = 0; i < activeHE.Count; i++)
                {
                    // Calculate edge (or "distance spring") forces
                    PlanktonHalfedge h = Mesh.Halfedges[activeHE[i]];
                    int s = h.StartVertex;
                    // The end vertex is the start of the next halfedge, so s→e follows the face
                    // loop.
                    int e = Mesh.Halfedges[h.NextHalfedge].StartVertex;
                    // An edge takes part if either endpoint is active.
                    if (activeRange[s] > 0 || activeRange[e] > 0)
                    {
                        {
                            //Only active faces
                            Vector3d edge = Mesh.Vertices[e].ToPoint3d() - Mesh.Vertices[s].ToPoint3d();
                            // Only apply edge forces if edge is at least as long as CollisionDistance
                            if (edge.Length < CollisionDistance)
                            {
                                continue;
                            }

                            // Half the weighted edge vector moves the start toward the end, and
                            // the same amount moves the end back toward the start. For example,
                            // with weight 1 and an edge of (2,0,0), s gains (1,0,0) and e gains
                            // (-1,0,0), and each gains weight 1.
                            Vector3d move = EdgeLengthWeight * 0.5 * edge;
                            totalWeightedMoves[s] += move;
                            totalWeightedMoves[e] -= move;
                            totalWeights[s] += EdgeLengthWeight;
                            totalWeights[e] += EdgeLengthWeight;
                        }
                    }
                }
            }

            void BendingResistance()
            {
                // Adds bending forces that flatten each active edge's two faces toward a shared
                // plane. activeHE holds only even halfedge indices, so index+1 is used as the
                // opposite side. Edges with either side naked are skipped.
                for (int i = 0; i < activeHE.Count; i++)
                {
                    // Get halfedges
                    // If either halfedge is naked, continue
                    if (Mesh.Halfedges[activeHE[i]].AdjacentFace == -1 ||
                        Mesh.Halfedges[activeHE[i] + 1].AdjacentFace == -1)
                    {
                        continue;
                    }

                    int a = Mesh.Halfedges[activeHE[i]]
                        .StartVertex; // Get vertices of each halfedge and their adjacent face
                    int b = Mesh.Halfedges[activeHE[i] + 1].StartVertex;
                    // c and d are the start vertices of the previous halfedge in each face; for a
                    // triangle this is the vertex opposite the shared edge.
                    int c = Mesh.Halfedges[Mesh.Halfedges[activeHE[i]].PrevHalfedge].StartVertex;
                    int d = Mesh.Halfedges[Mesh.Halfedges[activeHE[i] + 1].PrevHalfedge].StartVertex;

                    if (activeRange[a] > 0 || activeRange[b] > 0 || activeRange[c] > 0 || activeRange[d] > 0)
                    {
                        {
                            {
                                Point3d pA = Mesh.Vertices[a].ToPoint3d(); // point positions A, B, C, D
                                Point3d pB = Mesh.Vertices[b].ToPoint3d();
                                Point3d pC = Mesh.Vertices[c].ToPoint3d();
                                Point3d pD = Mesh.Vertices[d].ToPoint3d();

                                Vector3d ab = pB - pA;
                                Vector3d n1 = Vector3d.CrossProduct(ab, pC - pA); // face normals
                                Vector3d n2 = Vector3d.CrossProduct(pD - pA, ab);
                                // The two cross products are summed unnormalised, so the larger
                                // face weighs more in the average normal.
                                Vector3d n0 = (n1 + n2) / (n1.Length + n2.Length); // Normalized average face normal
                                Point3d pM = 0.25 * (pA + pB + pC + pD); // parameterized set midpoint        
                                Plane plane = new Plane(pM, n0);


                                // Rotational forces
                                totalWeightedMoves[a] += BendingResistanceWeight * (plane.ClosestPoint(pA) - pA);
                                totalWeightedMoves[b] += BendingResistanceWeight * (plane.ClosestPoint(pB) - pB);
                                totalWeightedMoves[c] += BendingResistanceWeight * (plane.ClosestPoint(pC) - pC);
                                totalWeightedMoves[d] += BendingResistanceWeight * (plane.ClosestPoint(pD) - pD);
                                totalWeights[a] += BendingResistanceWeight;
                                totalWeights[b] += BendingResistanceWeight;
                                totalWeights[c] += BendingResistanceWeight;
                                totalWeights[d] += BendingResistanceWeight;
                            }
                        }
                    }
                }
            }

            RTree InitRTree()
            {
                // Builds a fresh R-tree with one entry per vertex, using the vertex index as the
                // id; sphere searches read this id back as args.Id.
                RTree returnRTree = new RTree();
                for (int i = 0; i < Mesh.Vertices.Count; i++)
                {
                    returnRTree.Insert(Mesh.Vertices[i].ToPoint3d(), i);
                }

                return returnRTree;
            }
        }
    }
}
